using System;
using System.Collections;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using UnityEngine;

namespace TeltaRex.Client.Managers
{
    /// <summary>
    /// Downloads an image in a coroutine and hands it back as a texture.
    /// </summary>
    public class TextureDownloader
    {
        private readonly ICoroutineStarter coroutineStarter;

        public TextureDownloader(ICoroutineStarter coroutineStarter)
        {
            this.coroutineStarter = coroutineStarter;
        }

        /// <summary>
        /// The callback gets the url and the texture; it is not called when the download fails.
        /// </summary>
        public void LoadTexture(string url, Action<string, Texture2D> callback)
        {
            coroutineStarter.StartChildCoroutine(DownloadTexture(url, callback));
        }

        private IEnumerator DownloadTexture(string url, Action<string, Texture2D> callback)
        {
            WWW www = new WWW(url, null, null);
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                callback(url, www.texture);
            }
            else
            {
                SPLogger.LogWarning("Failed to download texture from " + url + ": " + www.error);
            }
        }
    }
}
