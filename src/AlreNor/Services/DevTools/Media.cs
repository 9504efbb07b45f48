/*
 * Turns an image at a web url or in StreamingAssets into a Sprite with a centred pivot, reporting
 * every failure through the returned promise rather than by throwing.
 */
using System;
using System.IO;
using AlreNor.Tools.NET;
using RSG;
using UnityEngine;

namespace AlreNor.Services.DevTools
{
    public static class Media
    {
        /// <summary>A sprite from an http(s) url, or from a file path under StreamingAssets.</summary>
        public static IPromise<Sprite> GetSprite(string url)
        {
            IPromise<byte[]> bytes;
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                bytes = WebRequest.GetRequest(url);
            }
            else
            {
                try
                {
                    // Read errors such as a missing file become a rejected promise; a rooted path
                    // replaces the StreamingAssets folder, since Path.Combine returns its second
                    // argument when that argument is rooted.
                    bytes = Promise<byte[]>.Resolved(File.ReadAllBytes(Path.Combine(UnityEngine.Application.streamingAssetsPath, url)));
                }
                catch (Exception e)
                {
                    bytes = Promise<byte[]>.Rejected(e);
                }
            }

            return bytes.Then(data =>
            {
                Texture2D texture = new Texture2D(2, 2);
                // LoadImage resizes the 2x2 texture to the image's size; the exception thrown here
                // rejects the returned promise.
                if (!texture.LoadImage(data)) throw new Exception("Not an image: " + url);
                return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            });
        }
    }
}
