// Stand-in for the vendor's phish-alert API and update server, for local runs and tests.
// It listens on 127.0.0.1 only, serves from VendorServer.json beside the exe and logs every
// request it receives, so tests can check both the replies and what the product sent.

using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VendorServer
{
    internal static class Program
    {
        private static readonly object LogLock = new object();
        private static StreamWriter log;
        private static PhishAlertApi phishAlert;
        private static UpdateServer updates;

        private static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2 || !int.TryParse(args[0], out int port) || port < 1 || port > 65535)
            {
                Console.Error.WriteLine("usage: VendorServer.exe <port> [<log file>]");
                return 2;
            }

            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string logPath = args.Length > 1 ? Path.GetFullPath(args[1]) : Path.Combine(baseDir, "VendorServer.log");
            var listener = new HttpListener();
            try
            {
                var data = (JObject)ParseJson(File.ReadAllText(Path.Combine(baseDir, "VendorServer.json")));
                phishAlert = new PhishAlertApi(data);
                updates = new UpdateServer(data);

                // Shared read access lets a test read the log while the server still appends to it.
                var stream = new FileStream(logPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                log = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };

                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("VendorServer cannot start: " + e.Message);
                return 1;
            }

            // Tests wait for this line before they send anything.
            Console.Out.WriteLine("VendorServer listening on http://127.0.0.1:" + port + "/");
            Console.Out.Flush();

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            try
            {
                string body = ReadBody(request);
                Log(request, body);

                string path = request.Url.AbsolutePath;
                if (path.StartsWith(PhishAlertApi.BasePath, StringComparison.Ordinal))
                {
                    phishAlert.Handle(context, path.Substring(PhishAlertApi.BasePath.Length), body);
                }
                else if (path.StartsWith(PhishAlertApi.IconPath, StringComparison.Ordinal))
                {
                    phishAlert.ServeIcon(context, path.Substring(PhishAlertApi.IconPath.Length));
                }
                else if (path.StartsWith(UpdateServer.BasePath, StringComparison.Ordinal))
                {
                    updates.Handle(context, path, body);
                }
                else
                {
                    Reply.Errors(context, 404, "Not found.");
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try
                {
                    Reply.Errors(context, 500, "Internal server error.");
                }
                catch (Exception)
                {
                    // The client is gone or the reply was half sent; nothing more to do.
                }
            }
        }

        private static string ReadBody(HttpListenerRequest request)
        {
            if (!request.HasEntityBody)
            {
                return "";
            }
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static void Log(HttpListenerRequest request, string body)
        {
            // One line per request: line breaks inside a (JSON) body are escaped so they do not split it.
            string line = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") + " " + request.HttpMethod + " "
                + request.RawUrl + " " + body.Replace("\r", "\\r").Replace("\n", "\\n");
            lock (LogLock)
            {
                log.WriteLine(line);
            }
        }

        // Parses one JSON value and nothing after it; strings that look like dates stay strings,
        // so the data file is forwarded exactly as written.
        internal static JToken ParseJson(string text)
        {
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
            {
                JToken token = JToken.ReadFrom(reader);
                if (reader.Read())
                {
                    throw new JsonReaderException("Unexpected content after the JSON value.");
                }
                return token;
            }
        }
    }

    internal static class Reply
    {
        internal static void Json(HttpListenerContext context, int status, JToken body)
        {
            Send(context, status, "application/json", Encoding.UTF8.GetBytes(body.ToString(Formatting.None)));
        }

        // The error shape of the phish-alert API.
        internal static void Errors(HttpListenerContext context, int status, string message)
        {
            var error = new JObject { ["message"] = message };
            Json(context, status, new JObject { ["errors"] = new JArray(error) });
        }

        // The error shape of the update server.
        internal static void ApiError(HttpListenerContext context, int status, string detail)
        {
            Json(context, status, new JObject { ["Title"] = Title(status), ["Status"] = status, ["Detail"] = detail });
        }

        internal static void Send(HttpListenerContext context, int status, string contentType, byte[] bytes)
        {
            HttpListenerResponse response = context.Response;
            response.StatusCode = status;
            response.StatusDescription = Title(status);
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private static string Title(int status)
        {
            switch (status)
            {
                case 200: return "OK";
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 404: return "Not Found";
                case 405: return "Method Not Allowed";
                default: return "Internal Server Error";
            }
        }
    }
}
