// Stand-in for Unity's UnityEngine.Networking: UnityWebRequest GET reading file paths and file:// URLs from disk and
// http(s) URLs through HttpClient, on a background task; the request completes at the start of the first frame after
// the task has ended.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient sClient = new HttpClient();
        readonly string mUrl;
        readonly CancellationTokenSource mCancel = new CancellationTokenSource();
        Task<(byte[] data, string error)> mTask;
        UnityWebRequestAsyncOperation mOperation;

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        UnityWebRequest(string url) { mUrl = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);
        internal string FileName => Path.GetFileNameWithoutExtension(mUrl);

        public bool isDone => mOperation != null && mOperation.isDone;
        /// <summary>Null until the request has ended, and after that while it succeeded.</summary>
        public string error { get; private set; }
        public float downloadProgress => isDone ? 1 : 0;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            mOperation = new UnityWebRequestAsyncOperation();
            CancellationToken token = mCancel.Token;
            mTask = Task.Run(() => Fetch(token));
            EngineLoop.CompleteNextFrame(Poll);
            return mOperation;
        }

        void Poll()
        {
            if (!mTask.IsCompleted)
            {
                EngineLoop.CompleteNextFrame(Poll);
                return;
            }
            (downloadHandler.data, error) = mTask.Result;
            mOperation.Complete();
        }

        async Task<(byte[], string)> Fetch(CancellationToken token)
        {
            try
            {
                if (mUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || mUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    using HttpResponseMessage response = await sClient.GetAsync(mUrl, token);
                    byte[] body = await response.Content.ReadAsByteArrayAsync(token);
                    return (body, response.IsSuccessStatusCode ? null : $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}");
                }
                string path = mUrl.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(mUrl).LocalPath : mUrl;
                return (await File.ReadAllBytesAsync(path, token), null);
            }
            catch (Exception e)
            {
                return (null, e is OperationCanceledException ? "Request aborted" : "Cannot connect to destination host");
            }
        }

        /// <summary>Aborts the request if it is still running; it then ends with the error "Request aborted".</summary>
        public void Dispose() => mCancel.Cancel();
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation() { }
    }

    /// <summary>The downloaded body; null until the request has ended, and after a failure that got no reply.</summary>
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    /// <summary>A blank clip named after the file the request read (the game's sounds are blank placeholders).</summary>
    public static class DownloadHandlerAudioClip
    {
        public static AudioClip GetContent(UnityWebRequest www) => new AudioClip { name = www.FileName };
    }
}
