// Stands in for the engine's WWW and WWWForm: a request made at once (http/https, file:// and the
// Android package's jar:file://DIR!/assets/NAME, read as DIR/StreamingAssets/NAME).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        public string url { get; }
        /// <summary>
        /// Always true, because the constructor finishes the whole request before it returns and
        /// blocks its caller meanwhile, whereas the engine's WWW runs the request in the background
        /// and sets isDone only once it ends.
        /// </summary>
        public bool isDone => true;
        public byte[] bytes { get; private set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public string error { get; private set; }

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://")) Request(postData, headers);
                else bytes = File.ReadAllBytes(LocalPath(url));
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        static string LocalPath(string url)
        {
            const string jar = "jar:file://", assets = "!/assets/";
            int at = url.IndexOf(assets, StringComparison.Ordinal);
            if (url.StartsWith(jar) && at > 0)
                return Path.Combine(url.Substring(jar.Length, at - jar.Length), "StreamingAssets", url.Substring(at + assets.Length));
            return new Uri(url).LocalPath;
        }

        void Request(byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            request.Headers.ConnectionClose = true; // each request its own connection, none reused after the server closed it
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            if (headers != null)
                foreach (var h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
            using (var response = client.Send(request))
            using (var body = new MemoryStream())
            {
                response.Content.ReadAsStream().CopyTo(body);
                bytes = body.ToArray();
                if ((int)response.StatusCode >= 400) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
        }

        /// <summary>
        /// This method is empty, unlike the engine's Dispose, which aborts a pending request; here
        /// no request is ever pending, as each one ended in the constructor.
        /// </summary>
        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly List<(string name, byte[] value, string fileName, string mimeType)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary = Guid.NewGuid().ToString("N");
        bool multipart;

        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            multipart = true;
            fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string> {
            ["Content-Type"] = multipart ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded"
        };

        // url-encoded fields, or multipart/form-data once binary data was added.
        public byte[] data
        {
            get
            {
                var body = new MemoryStream();
                void Put(string s) { var b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
                foreach (var f in fields)
                {
                    if (!multipart)
                    {
                        Put((body.Length > 0 ? "&" : "") + Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.value)));
                        continue;
                    }
                    Put("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"");
                    Put(f.fileName == null ? "\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n"
                        : "; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mimeType + "\r\n\r\n");
                    body.Write(f.value, 0, f.value.Length);
                    Put("\r\n");
                }
                if (multipart) Put("--" + boundary + "--\r\n");
                return body.ToArray();
            }
        }
    }
}
