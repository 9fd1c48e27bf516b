// Stand-in of the figures server and replacement of the data gateway (map_sql_ex.php) on MariaDB.
using System.Net;
using System.Text;
using System.Web;
using MySqlConnector;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public sealed class HttpServer : IDisposable
    {
        const string Base = "/public/picprocess/";

        readonly int port;
        readonly string dataFolder;
        readonly string connectionString;
        readonly HttpListener listener = new HttpListener();

        public HttpServer(int port, string dataFolder, string connectionString)
        {
            this.port = port;
            this.dataFolder = Path.GetFullPath(dataFolder);
            this.connectionString = connectionString;
        }

        /// <summary>Starts listening on 127.0.0.1 and returns; requests are served on background tasks.</summary>
        public void Start()
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/"); // same loopback socket; HttpListener matches the Host header
            listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Dispose()
        {
            try { listener.Close(); } catch (ObjectDisposedException) { }
        }

        async Task AcceptLoop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { if (listener.IsListening) continue; return; }
                // A thread of its own per request: handlers block on the database and on files.
                _ = Task.Factory.StartNew(() => Serve(context), TaskCreationOptions.LongRunning);
            }
        }

        void Serve(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                Route(context.Request, response);
            }
            catch (Exception e)
            {
                try { Reply(response, 500, "text/plain", "Error:" + e.Message); } catch { }
            }
            finally
            {
                try { response.Close(); } catch { }
            }
        }

        void Route(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath;
            string method = request.HttpMethod;

            if (method == "POST" && path == Base + "ulinqserver/map_sql_ex.php")
            {
                var form = ReadForm(request);
                string sql = form["sqlOrder"] ?? string.Empty;
                switch (form["intent"])
                {
                    case "GetEntity":
                        Reply(response, 200, "application/json; charset=utf-8", GetEntity(sql));
                        return;
                    case "ExecuteFastSql":
                        Reply(response, 200, "text/plain; charset=utf-8", ExecuteFastSql(sql));
                        return;
                }
            }
            else if (method == "POST" && path == Base + "uploadtest.php")
            {
                Upload(request, response);
                return;
            }
            else if (method == "POST" && path == Base + "find.php")
            {
                Reply(response, 200, "text/plain; charset=utf-8", Find(ReadForm(request)["param"]));
                return;
            }
            else if (method == "GET" && path.StartsWith(Base, StringComparison.Ordinal))
            {
                string file = InsideData(Uri.UnescapeDataString(path.Substring(Base.Length)));
                if (file != null && File.Exists(file))
                {
                    byte[] bytes = File.ReadAllBytes(file);
                    response.StatusCode = 200;
                    response.ContentType = "application/octet-stream";
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                    return;
                }
            }
            Reply(response, 404, "text/plain", "not found");
        }

        // ---- data gateway ----

        string GetEntity(string sql)
        {
            try
            {
                var results = new JArray();
                using (var connection = new MySqlConnection(connectionString))
                {
                    connection.Open();
                    using var command = new MySqlCommand(sql, connection);
                    using var reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        var row = new JObject();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            object value = reader.GetValue(i);
                            row[reader.GetName(i)] = value is DBNull ? JValue.CreateNull() : JToken.FromObject(value);
                        }
                        results.Add(row);
                    }
                }
                return new JObject { ["Status"] = "1", ["Results"] = results }.ToString(Formatting.None);
            }
            catch (Exception e)
            {
                return new JObject { ["Status"] = "0", ["Error"] = e.Message }.ToString(Formatting.None);
            }
        }

        string ExecuteFastSql(string sqlOrder)
        {
            var answers = new List<string>();
            using var connection = new MySqlConnection(connectionString);
            string openError = null;
            try { connection.Open(); }
            catch (Exception e) { openError = e.Message; }

            foreach (string statement in sqlOrder.Split('&'))
            {
                string error = openError;
                if (error == null)
                {
                    try
                    {
                        using var command = new MySqlCommand(statement, connection);
                        command.ExecuteNonQuery();
                        answers.Add("TRUE." + command.LastInsertedId);
                        continue;
                    }
                    catch (Exception e) { error = e.Message; }
                }
                answers.Add("Error:" + error.Replace('&', ' ')); // '&' separates the answers
            }
            return string.Join("&", answers);
        }

        // ---- figures server stand-in ----

        void Upload(HttpListenerRequest request, HttpListenerResponse response)
        {
            byte[] body = ReadBody(request);
            string boundary = GetBoundary(request.ContentType);
            if (boundary == null || !TryGetFilePart(body, boundary, out string fileName, out int start, out int length))
            {
                Reply(response, 400, "text/plain", "error: no file");
                return;
            }
            string name = Path.GetFileName(fileName.Replace('\\', '/'));
            if (name.Length == 0 || name == "." || name == "..")
            {
                Reply(response, 400, "text/plain", "error: bad file name");
                return;
            }
            string folder = Path.Combine(dataFolder, "upload");
            Directory.CreateDirectory(folder);
            using (var stream = File.Create(Path.Combine(folder, name)))
                stream.Write(body, start, length);
            Reply(response, 200, "text/plain", "ok");
        }

        // param = "pic sex devType devId"
        string Find(string param)
        {
            string[] parts = (param ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2 || !IsPlainName(parts[0]) || !IsPlainName(parts[1]))
                return "error";
            string pic = parts[0];
            string sexFac = Path.Combine(dataFolder, "face_data", parts[1] + ".fac");
            if (!File.Exists(Path.Combine(dataFolder, "upload", pic)) || !File.Exists(sexFac))
                return "error";
            File.Copy(sexFac, Path.Combine(dataFolder, "face_data", Path.GetFileNameWithoutExtension(pic) + ".fac"), true);
            return "ok " + pic;
        }

        // ---- helpers ----

        static bool IsPlainName(string name)
        {
            return name != "." && name != ".." && name.IndexOfAny(new[] { '/', '\\' }) < 0;
        }

        /// <summary>Full path of a relative path under the data folder, or null if it resolves outside.</summary>
        string InsideData(string relative)
        {
            string full = Path.GetFullPath(Path.Combine(dataFolder, relative));
            string root = dataFolder.EndsWith(Path.DirectorySeparatorChar) ? dataFolder : dataFolder + Path.DirectorySeparatorChar;
            return full.StartsWith(root, StringComparison.Ordinal) ? full : null;
        }

        static byte[] ReadBody(HttpListenerRequest request)
        {
            using var memory = new MemoryStream();
            request.InputStream.CopyTo(memory);
            return memory.ToArray();
        }

        static System.Collections.Specialized.NameValueCollection ReadForm(HttpListenerRequest request)
        {
            string body = Encoding.UTF8.GetString(ReadBody(request));
            return HttpUtility.ParseQueryString(body, Encoding.UTF8);
        }

        static void Reply(HttpListenerResponse response, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        static string GetBoundary(string contentType)
        {
            if (contentType == null || !contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                return null;
            foreach (string piece in contentType.Split(';'))
            {
                string p = piece.Trim();
                if (p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
                    return p.Substring("boundary=".Length).Trim('"');
            }
            return null;
        }

        /// <summary>Finds the file part of a multipart/form-data body (field "file" preferred, else the first part with a file name).</summary>
        static bool TryGetFilePart(byte[] body, string boundary, out string fileName, out int start, out int length)
        {
            fileName = null; start = 0; length = 0;
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            byte[] nextDelimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary);
            bool found = false;

            int at = IndexOf(body, delimiter, 0);
            while (at >= 0)
            {
                int headersStart = at + delimiter.Length;
                if (headersStart + 2 > body.Length || (body[headersStart] == '-' && body[headersStart + 1] == '-'))
                    break; // closing delimiter
                int headersStop = IndexOf(body, headerEnd, headersStart);
                if (headersStop < 0) break;
                int dataStart = headersStop + headerEnd.Length;
                int dataStop = IndexOf(body, nextDelimiter, dataStart);
                if (dataStop < 0) break;

                string headers = Encoding.UTF8.GetString(body, headersStart, headersStop - headersStart);
                string name = DispositionValue(headers, "name");
                string file = DispositionValue(headers, "filename");
                if (file != null && (!found || name == "file"))
                {
                    fileName = file; start = dataStart; length = dataStop - dataStart; found = true;
                    if (name == "file") return true;
                }
                at = dataStop + 2;
            }
            return found;
        }

        static string DispositionValue(string headers, string key)
        {
            foreach (string line in headers.Split("\r\n"))
            {
                if (!line.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase))
                    continue;
                foreach (string piece in line.Split(';'))
                {
                    string p = piece.Trim();
                    if (p.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))
                        return p.Substring(key.Length + 1).Trim('"');
                }
            }
            return null;
        }

        static int IndexOf(byte[] haystack, byte[] needle, int from)
        {
            return haystack.AsSpan(from).IndexOf(needle) is int i && i >= 0 ? from + i : -1;
        }
    }
}
