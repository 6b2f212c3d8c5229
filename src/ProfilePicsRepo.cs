/*
 * Every key is answered from memory. The answer is the cached texture if one exists; otherwise a
 * built-in AI picture for a valid "AI_n" key; otherwise an empty texture named after the key. That
 * choice is cached, so later calls with the same key return the same texture.
 */
using System.Collections.Generic;
using GalleLix.Util;
using Promises;
using UnityEngine;

/// <summary>
/// Profile pictures by URL or key, loaded once and kept. "AI_n" names the n-th built-in AI picture.
/// </summary>
public class ProfilePicsRepo : zfMonoBehaviourSingleton<ProfilePicsRepo>
{
    public Texture[] AIPictures = new Texture[0];

    private readonly Dictionary<string, Texture> pictures = new Dictionary<string, Texture>();

    public Promise<zfTuple<string, Texture>> GetProfilePic(string urlOrKey)
    {
        var def = new Deferred<zfTuple<string, Texture>>();
        // A null key is treated as the empty string so that it can serve as a dictionary key.
        urlOrKey = urlOrKey ?? string.Empty;
        Texture texture;
        if (!pictures.TryGetValue(urlOrKey, out texture))
        {
            int index;
            // Example: "AI_2" with three pictures gives AIPictures[2]. "AI_5" or "AI_x" falls
            // through to a named empty texture.
            if (urlOrKey.StartsWith("AI_") && int.TryParse(urlOrKey.Substring(3), out index) && index < AIPictures.Length && AIPictures[index] != null)
                texture = AIPictures[index];
            else
                texture = new Texture { name = urlOrKey };
            pictures[urlOrKey] = texture;
        }
        def.Resolve(new zfTuple<string, Texture>(urlOrKey, texture));
        return def.Promise();
    }
}
