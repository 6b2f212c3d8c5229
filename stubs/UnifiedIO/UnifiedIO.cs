// Stands in for the UnifiedIO plugin (one file API over each platform's storage): the file calls
// are handed on to System.IO under Application.persistentDataPath.
using System.IO;
using System.Linq;

namespace UnifiedIO
{
    public static class Directory
    {
        public static void Create(string path)
        {
            System.IO.Directory.CreateDirectory(Paths.Full(path));
        }

        /// <summary>The files in the folder, newest first.</summary>
        public static string[] GetFiles(string path)
        {
            var dir = new DirectoryInfo(Paths.Full(path));
            return dir.Exists ? dir.GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).Select(f => path.TrimEnd('/') + "/" + f.Name).ToArray() : new string[0];
        }

        public static void DeleteContents(string path)
        {
            var dir = new DirectoryInfo(Paths.Full(path));
            if (!dir.Exists)
                return;
            foreach (var file in dir.GetFiles())
                file.Delete();
            foreach (var sub in dir.GetDirectories())
                sub.Delete(true);
        }
    }

    public static class File
    {
        public static void WriteText(string path, string text)
        {
            System.IO.File.WriteAllText(Paths.Full(path), text);
        }

        public static string ReadText(string path)
        {
            return System.IO.File.ReadAllText(Paths.Full(path));
        }

        public static void Delete(string path)
        {
            if (System.IO.File.Exists(Paths.Full(path)))
                System.IO.File.Delete(Paths.Full(path));
        }
    }

    internal static class Paths
    {
        public static string Full(string path)
        {
            return Path.Combine(UnityEngine.Application.persistentDataPath, path.TrimStart('/', '\\'));
        }
    }
}
