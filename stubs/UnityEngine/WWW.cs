// Stand-in of the Unity engine (UnityEngine): WWW downloads (http GET, urlencoded POST, file urls) on a worker.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public sealed class WWW
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task task;
        private byte[] data = new byte[0];
        private string failure;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Task.Run(() => Fetch(form));
        }

        public string url { get; private set; }

        public bool isDone { get { return task.IsCompleted; } }

        /// <summary>Null, or a message for a failure or an HTTP error status.</summary>
        public string error { get { Wait(); return failure; } }

        public byte[] bytes { get { Wait(); return data; } }

        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2);
                // Only the image size is taken, and the pixels stay zero, whereas Unity decodes
                // them.
                tex.LoadImage(bytes);
                return tex;
            }
        }

        /// <summary>Null, with a log line, when the data is not a bundle.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                try
                {
                    return AssetBundle.FromBytes(bytes);
                }
                catch (Exception e)
                {
                    Debug.Log("The asset bundle '" + url + "' can't be loaded: " + e.Message);
                    return null;
                }
            }
        }

        private void Wait() { task.Wait(); }

        private void Fetch(WWWForm form)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = url.Substring("file://".Length);
                    while (path.StartsWith("//")) path = path.Substring(1);
                    data = File.ReadAllBytes(path);
                    return;
                }
                HttpResponseMessage response = form == null
                    ? client.GetAsync(url).Result
                    : client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
                data = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                failure = e.GetBaseException().Message;
            }
        }
    }
}
