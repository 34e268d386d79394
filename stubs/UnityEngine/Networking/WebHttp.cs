// Stand-in for the transport under Unity's WWW and UnityWebRequest: real, synchronous HTTP with
// System.Net.Http. Hosts ending in ".example" (the game's servers) go to GAME_SERVER_URL as
// <base>/<host>/<path>; with that setting unset they fail as when offline.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace UnityEngine
{
    /// <summary>What one request gave back.</summary>
    internal sealed class WebResult
    {
        public long responseCode;
        public byte[] data = new byte[0];
        public string error;          // null on success
        public bool isNetworkError;   // no answer at all
        public bool isHttpError;      // an answer with status 400 or more
    }

    internal static class WebHttp
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        /// <summary>Sends the request now and waits for the whole answer (so it is done by the next frame).</summary>
        public static WebResult Send(string method, string url, byte[] body, string contentType)
        {
            WebResult result = new WebResult();
            Uri target;
            if (!Uri.TryCreate(url, UriKind.Absolute, out target))
            {
                return NetworkError(result, "Malformed URL");
            }
            if (target.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase))
            {
                string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
                if (string.IsNullOrEmpty(server))
                {
                    return NetworkError(result, "Cannot resolve destination host");
                }
                string rewritten = server.TrimEnd('/') + "/" + target.Host + target.PathAndQuery;
                if (!Uri.TryCreate(rewritten, UriKind.Absolute, out target))
                {
                    return NetworkError(result, "Malformed URL");
                }
            }
            if (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps)
            {
                return NetworkError(result, "Unsupported protocol");
            }

            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), target))
                {
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        if (contentType != null)
                        {
                            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                        }
                    }
                    using (HttpResponseMessage response = client.Send(request))
                    using (Stream stream = response.Content.ReadAsStream())
                    using (MemoryStream copy = new MemoryStream())
                    {
                        stream.CopyTo(copy);
                        result.data = copy.ToArray();
                        result.responseCode = (long)response.StatusCode;
                        if (result.responseCode >= 400)
                        {
                            result.isHttpError = true;
                            result.error = "HTTP/1.1 " + result.responseCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return NetworkError(result, e is System.Threading.Tasks.TaskCanceledException ? "Request timeout" : "Cannot connect to destination host");
            }
            return result;
        }

        static WebResult NetworkError(WebResult result, string message)
        {
            result.isNetworkError = true;
            result.error = message;
            result.data = new byte[0];
            return result;
        }
    }
}
