// Stand-in for UnityEngine.Networking.UnityWebRequest and its handlers (Unity engine): there is no network here, so every request fails at once with a connection error.
using System;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public string text => "";
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unity's enum also has Success = 1, ProtocolError = 3 and DataProcessingError = 4.
        /// </summary>
        public enum Result { InProgress = 0, ConnectionError = 2 }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isNetworkError => result == Result.ConnectionError;
        public string error { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            result = Result.ConnectionError;
            error = "Cannot connect to destination host (no network in the stand-in)";
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.Complete();
            return op;
        }

        public void Dispose()
        {
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }
}
