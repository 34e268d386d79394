// Stand-in for Unity's UnityEngine.WWW: the request is made (synchronously) when it is created, so a
// coroutine that yields it goes on at once; text, error and texture read the answer.
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly WebResult result;
        Texture2D loadedTexture;

        public WWW(string url)
        {
            result = WebHttp.Send("GET", url, null, null);
        }

        public WWW(string url, WWWForm form)
        {
            result = WebHttp.Send("POST", url, form.data, WWWForm.ContentType);
        }

        public override bool keepWaiting { get { return false; } }

        /// <summary>null when the request succeeded.</summary>
        public string error { get { return result.error; } }

        /// <summary>The answer as UTF-8 text; "" when nothing came back.</summary>
        public string text { get { return Encoding.UTF8.GetString(result.data); } }

        /// <summary>A texture of the image's size (PNG), holding no pixels; 8x8 when the data is no PNG.</summary>
        public Texture2D texture
        {
            get
            {
                if (loadedTexture == null)
                {
                    byte[] d = result.data;
                    bool png = d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G';
                    int width = png ? (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19] : 8;
                    int height = png ? (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23] : 8;
                    loadedTexture = new Texture2D(width, height);
                }
                return loadedTexture;
            }
        }
    }
}
