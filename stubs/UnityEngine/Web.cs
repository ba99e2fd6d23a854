// Stand-in for the Unity engine (UnityEngine, UnityEngine.Networking): WWW and UnityWebRequest, which really
// read file:// and http:// addresses in the background; a coroutine that yields one waits until it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// WWW and UnityWebRequest both start WebLoad.Fetch on a task and read its finished WebLoad.
    /// isDone here and on WWW tracks that task, which lets the coroutine stepper wait on either
    /// one.
    /// </summary>
    public class AsyncOperation
    {
        internal Task task;

        public bool isDone { get { return task == null || task.IsCompleted; } }
    }

    /// <summary>A download started at construction; text, bytes and error wait for it if asked early.</summary>
    public class WWW : IDisposable
    {
        private readonly Task<WebLoad> load;

        public WWW(string url)
        {
            this.url = url;
            load = WebLoad.Fetch(url, 0);
        }

        public string url { get; private set; }
        public bool isDone { get { return load.IsCompleted; } }

        /// <summary>Null when the download succeeded.</summary>
        public string error { get { return load.Result.error; } }
        public byte[] bytes { get { return load.Result.data; } }
        public string text { get { return WebLoad.Decode(load.Result.data); } }

        /// <summary>A clip of the downloaded sound; nothing decodes or plays it.</summary>
        public AudioClip GetAudioClip(bool threeD)
        {
            return new AudioClip { name = url };
        }

        /// <summary>
        /// This does nothing, unlike Unity, where disposing a WWW aborts the download and frees it.
        /// Here the fetch runs on to completion.
        /// </summary>
        public void Dispose()
        {
        }
    }

    internal sealed class WebLoad
    {
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler(), true) { Timeout = Timeout.InfiniteTimeSpan };

        public byte[] data = new byte[0];
        public string error;
        public long responseCode;
        public bool networkError;

        /// <summary>Reads a file:// address from disk and any other address over HTTP. timeoutSeconds 0 waits for ever.</summary>
        public static async Task<WebLoad> Fetch(string url, int timeoutSeconds)
        {
            WebLoad result = new WebLoad();
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = url.Substring("file://".Length);
                    if (!File.Exists(path))
                    {
                        result.error = "Couldn't open file " + path;
                        result.networkError = true;
                        return result;
                    }
                    result.data = await File.ReadAllBytesAsync(path);
                    result.responseCode = 200;
                    return result;
                }
                using (CancellationTokenSource cancel = timeoutSeconds > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)) : new CancellationTokenSource())
                using (HttpResponseMessage response = await client.GetAsync(url, cancel.Token))
                {
                    result.data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                    result.responseCode = (long)response.StatusCode;
                    if (!response.IsSuccessStatusCode)
                        result.error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (OperationCanceledException)
            {
                result.error = "Request timeout";
                result.networkError = true;
            }
            catch (Exception e)
            {
                result.error = e.Message;
                result.networkError = true;
            }
            return result;
        }

        /// <summary>The bytes as text: UTF-8 unless a byte order mark says otherwise.</summary>
        public static string Decode(byte[] data)
        {
            using (StreamReader reader = new StreamReader(new MemoryStream(data), Encoding.UTF8, true))
                return reader.ReadToEnd();
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class DownloadHandler
    {
        public bool isDone { get; internal set; }
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? null : WebLoad.Decode(data); } }
    }

    public class UnityWebRequest : IDisposable
    {
        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandler() };
        }

        public string url { get; set; }

        /// <summary>Seconds before the request gives up; 0 waits for ever.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        public long responseCode { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation { task = Run() };
        }

        private async Task Run()
        {
            WebLoad result = await WebLoad.Fetch(url, timeout);
            responseCode = result.responseCode;
            isNetworkError = result.networkError;
            if (downloadHandler != null && !result.networkError)
            {
                downloadHandler.data = result.data;
                downloadHandler.isDone = true;
            }
        }

        /// <summary>
        /// Unity's Dispose aborts the request and releases its resources. This one ignores the
        /// call, and a started fetch still completes.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
