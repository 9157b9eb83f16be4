// Stand-in for the Unity engine (UnityEngine.WWW): a real HTTP request (GET without a body, POST with one, with the
// given headers), started at construction and polled through isDone, which turns true on the frame after the answer
// came, as the player loop hands it over (never during the frame that made the request). error is set on a transport failure or a
// non-2xx status; text keeps the body. When the environment variable LANDETOR_SERVER is set (e.g.
// http://127.0.0.1:5080) every request goes to that address instead of the URL's scheme and host, path and query kept.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };

        private readonly string m_Url;
        private readonly object m_Lock = new object();
        private volatile bool m_Done;
        private int m_DoneFrame;
        private string m_Error;
        private byte[] m_Bytes = new byte[0];
        private Texture2D m_Texture;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Redirect(url));
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        if (request.Content != null && header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        {
                            request.Content.Headers.Remove(header.Key);
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                        else
                        {
                            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Complete(e.Message, new byte[0]);
                return;
            }
            Task.Run(() => Send(request));
        }

        // Points the request at LANDETOR_SERVER when that is set, keeping the path and query.
        private static string Redirect(string url)
        {
            string server = Environment.GetEnvironmentVariable("LANDETOR_SERVER");
            if (string.IsNullOrEmpty(server)) return url;
            var original = new Uri(url);
            return server.TrimEnd('/') + original.PathAndQuery;
        }

        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (request)
                using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    string error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
                    Complete(error, body);
                }
            }
            catch (Exception e)
            {
                Complete(e.GetBaseException().Message, new byte[0]);
            }
        }

        private void Complete(string error, byte[] body)
        {
            lock (m_Lock)
            {
                m_Error = error;
                m_Bytes = body ?? new byte[0];
                m_DoneFrame = Time.frameCount;
            }
            m_Done = true;
        }

        public string url { get { return m_Url; } }

        public bool isDone { get { return m_Done && Time.frameCount > m_DoneFrame; } }

        public override bool keepWaiting { get { return !isDone; } }

        public string error
        {
            get
            {
                if (!isDone) return null;
                lock (m_Lock) return m_Error;
            }
        }

        public byte[] bytes
        {
            get
            {
                if (!isDone) return new byte[0];
                lock (m_Lock) return m_Bytes;
            }
        }

        public string text
        {
            get
            {
                if (!isDone) return string.Empty;
                lock (m_Lock) return Encoding.UTF8.GetString(m_Bytes);
            }
        }

        // The downloaded image as a texture (the stand-in keeps the encoded bytes; nothing is decoded for drawing).
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D(2, 2);
                    m_Texture.LoadImage(bytes);
                }
                return m_Texture;
            }
        }
    }
}
