// Stands in for Unity's UnityEngine.Networking, UnityEngine.UI and UnityEngine.SceneManagement: only the members
// that src/ calls. UnityWebRequest does the real request with HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly string url;
        private readonly string method;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;

        /// <summary>
        /// True only when no answer came back; an HTTP error status sets isHttpError and error instead.
        /// </summary>
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        /// <summary>
        /// Blocks until the answer is in, so the operation that it gives is done already.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var request = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null)
            {
                request.Content = new ByteArrayContent(uploadHandler.data);
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            try
            {
                using (HttpResponseMessage response = client.Send(request))
                {
                    if ((int)response.StatusCode >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                    if (downloadHandler != null)
                    {
                        downloadHandler.text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                    }
                }
            }
            catch (HttpRequestException e)
            {
                isNetworkError = true;
                error = e.Message;
            }
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        /// <summary>
        /// Dispose does nothing here, while Unity's Dispose releases the request's native resources
        /// and, by default, its upload and download handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UploadHandler
    {
        internal byte[] data;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; }
    }

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; }
    }

    /// <summary>
    /// What is typed shows in its textComponent.
    /// </summary>
    public class InputField : Behaviour
    {
        private string typed = "";
        public Text textComponent;

        public string text
        {
            get { return typed; }
            set
            {
                typed = value;
                if (textComponent != null)
                {
                    textComponent.text = value;
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only lets Leaderboard's `using` compile; nothing calls it.
    /// </summary>
    public static class SceneManager
    {
    }
}
