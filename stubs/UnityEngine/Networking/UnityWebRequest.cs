// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: SendWebRequest makes the request
// (synchronously), so the operation it returns is already done.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly string method;
        readonly byte[] body;
        readonly string contentType;
        WebResult result;

        UnityWebRequest(string url, string method, byte[] body, string contentType)
        {
            this.url = url;
            this.method = method;
            this.body = body;
            this.contentType = contentType;
            downloadHandler = new DownloadHandler();
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, "POST", formData.data, WWWForm.ContentType);
        }

        internal string url { get; private set; }

        public DownloadHandler downloadHandler { get; private set; }

        /// <summary>
        /// A second call sends the request again and replaces the stored result, whereas Unity
        /// throws when one request is sent twice.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            result = WebHttp.Send(method, url, body, contentType);
            downloadHandler.data = result.data;
            return new UnityWebRequestAsyncOperation(this);
        }

        public bool isDone { get { return result != null; } }
        public bool isNetworkError { get { return result != null && result.isNetworkError; } }
        public bool isHttpError { get { return result != null && result.isHttpError; } }
        public string error { get { return result == null ? null : result.error; } }

        /// <summary>
        /// Dispose does nothing here, unlike Unity, where it frees the request's native resources;
        /// the result and downloaded data stay readable after it.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>What a coroutine yields while a request runs; here it is done at once.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; private set; }

        public override bool isDone { get { return webRequest.isDone; } }
    }

    /// <summary>Holds the downloaded body.</summary>
    public class DownloadHandler
    {
        internal byte[] data = new byte[0];

        public string text { get { return Encoding.UTF8.GetString(data); } }
    }
}
