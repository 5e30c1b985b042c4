// Downloads one file to disk on a background task; its events are raised from Update on the main thread.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;

namespace RaldaDor.Tools
{
    public enum AsyncTaskState
    {
        None,
        Running,
        Completed,
        Faulting,
    }

    /// <summary>
    /// One download's state, written by the background task and read on the main thread.
    /// </summary>
    public class DownloadTask
    {
        public volatile AsyncTaskState asyncTaskState;
        public long curBytes;
        /// <summary>
        /// The file's full size, known once the source opens (-1 for an http answer without a
        /// length until it completes).
        /// </summary>
        public long totalBytes;
        public Exception exception;
    }

    public class Downloader
    {
        private static readonly HttpClient mClient = new HttpClient();

        private string mUrl;
        private string mTargetPath;
        private bool mIsReported;

        public Action<string, long, long> OnDownloadProgress;
        /// <summary>
        /// Gets the url and the path the file was written to.
        /// </summary>
        public Action<string, string> OnDownloadCompleted;
        public Action<string, Exception> OnDownloadFailed;

        public DownloadTask DownloadTask { get; private set; } = new DownloadTask();

        /// <summary>
        /// url is an http(s) or file:// URL or a local path. With resume the bytes already at
        /// targetPath are kept and only the rest is fetched; otherwise the file is written anew.
        /// </summary>
        public void DownloadFileAsync(string url, bool resume, string targetPath)
        {
            mUrl = url;
            mTargetPath = targetPath;
            mIsReported = false;
            DownloadTask task = new DownloadTask { asyncTaskState = AsyncTaskState.Running };
            DownloadTask = task;
            System.Threading.Tasks.Task.Run(() => Download(task, url, resume, targetPath));
        }

        /// <summary>
        /// Call each frame: reports progress while running, then raises OnDownloadCompleted or
        /// OnDownloadFailed once.
        /// </summary>
        public void Update()
        {
            DownloadTask task = DownloadTask;
            if (task.asyncTaskState == AsyncTaskState.Running)
            {
                OnDownloadProgress?.Invoke(mUrl, Interlocked.Read(ref task.curBytes), task.totalBytes);
            }
            else if (task.asyncTaskState != AsyncTaskState.None && !mIsReported)
            {
                mIsReported = true;
                if (task.asyncTaskState == AsyncTaskState.Completed)
                {
                    OnDownloadCompleted?.Invoke(mUrl, mTargetPath);
                }
                else
                {
                    OnDownloadFailed?.Invoke(mUrl, task.exception);
                }
            }
        }

        private static void Download(DownloadTask task, string url, bool resume, string targetPath)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(targetPath)));
                long start = resume && File.Exists(targetPath) ? new FileInfo(targetPath).Length : 0;
                using (Stream input = Open(url, start, out long length))
                using (FileStream output = new FileStream(targetPath, start > 0 ? FileMode.Append : FileMode.Create))
                {
                    task.curBytes = start;
                    task.totalBytes = length < 0 ? -1 : start + length;
                    byte[] buffer = new byte[81920];
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        Interlocked.Add(ref task.curBytes, read);
                    }
                }
                task.totalBytes = task.curBytes;
                task.asyncTaskState = AsyncTaskState.Completed;
            }
            catch (Exception e)
            {
                task.exception = e;
                task.asyncTaskState = AsyncTaskState.Faulting;
            }
        }

        /// <summary>
        /// Opens the source positioned at start; length is what remains to read, -1 if unknown.
        /// </summary>
        private static Stream Open(string url, long start, out long length)
        {
            if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                FileStream file = File.OpenRead(url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url);
                file.Seek(start, SeekOrigin.Begin);
                length = file.Length - start;
                return file;
            }

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
            if (start > 0)
            {
                request.Headers.Range = new RangeHeaderValue(start, null);
            }
            HttpResponseMessage response = mClient.Send(request, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();
            length = response.Content.Headers.ContentLength ?? -1;
            return response.Content.ReadAsStream();
        }
    }
}
