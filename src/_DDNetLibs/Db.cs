/*
 * Thin static wrapper over Unity's Debug logging. The optional context object lets the editor
 * highlight the related object when a log entry is selected.
 */
using System;
using UnityEngine;

namespace _DDNetLibs
{
    /// <summary>
    /// The shared logger: every message goes to the engine's log.
    /// </summary>
    public static class Db
    {
        public static void Log(string message, UnityEngine.Object context = null)
        {
            Debug.Log(message, context);
        }

        public static void LogWarning(string message, UnityEngine.Object context = null)
        {
            Debug.LogWarning(message, context);
        }

        public static void LogError(string message, UnityEngine.Object context = null)
        {
            Debug.LogError(message, context);
        }

        public static void LogException(string message, Exception exception, UnityEngine.Object context = null)
        {
            // Writes the message as an error first, then the exception itself with its stack
            // trace.
            Debug.LogError(message, context);
            Debug.LogException(exception, context);
        }
    }
}
