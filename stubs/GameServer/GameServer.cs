// Stand-in for the app's game, log and bundle servers (the back end is not rebuilt): an HTTP loop on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServerStandIn
{
    public sealed class Request
    {
        public string Path;
        public string Base;
        public Dictionary<string, string> Args = new Dictionary<string, string>();
        public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        public string this[string key]
        {
            get { string v; return Args.TryGetValue(key, out v) ? v : null; }
        }
    }

    public sealed class Reply
    {
        public int Status = 200;
        public string ContentType = "application/octet-stream";
        public byte[] Body;
    }

    public sealed class Refused : Exception
    {
        public int Status;
        public Refused(string message, int status = 400) : base(message)
        {
            Status = status;
        }
    }

    public sealed class GameServer
    {
        public ServerState State;
        public int Port;
        private readonly string _dataDir;
        private readonly Dictionary<string, Func<Request, object>> _routes;
        private HttpListener _listener;
        private static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public GameServer(string dataDir)
        {
            _dataDir = dataDir;
            State = new ServerState(dataDir);
            _routes = Handlers.Build(State);
        }

        public void Start(int port)
        {
            Port = port;
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
            Console.WriteLine("[server] listening on http://127.0.0.1:" + port + "/");
        }

        public void Stop()
        {
            if (_listener == null)
            {
                return;
            }
            _listener.Stop();
            _listener.Close();
            _listener = null;
        }

        private void Loop()
        {
            HttpListener listener = _listener;
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            Reply reply;
            try
            {
                Request req = Parse(ctx.Request);
                reply = Dispatch(req);
            }
            catch (Refused e)
            {
                reply = Json(e.Status, new JsonObject { ["error"] = true, ["errorFlag"] = e.Message, ["payload"] = new JsonObject { ["errMsg"] = e.Message } });
            }
            catch (Exception e)
            {
                Console.WriteLine("[server] error: " + e);
                reply = Json(500, new JsonObject { ["error"] = true, ["errorFlag"] = "internal", ["payload"] = new JsonObject { ["errMsg"] = e.Message } });
            }
            try
            {
                ctx.Response.StatusCode = reply.Status;
                ctx.Response.ContentType = reply.ContentType;
                ctx.Response.ContentLength64 = reply.Body.Length;
                ctx.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        private Reply Dispatch(Request req)
        {
            Func<Request, object> handler;
            if (req.Path.StartsWith("bundles/"))
            {
                return ServeFile(Path.Combine(_dataDir, "bundles"), req.Path.Substring("bundles/".Length));
            }
            if (!_routes.TryGetValue(req.Path, out handler))
            {
                if (req.Path.StartsWith("event/") || req.Path.StartsWith("duration/"))
                {
                    handler = _routes["*log"];
                }
                else
                {
                    int slash = req.Path.IndexOf('/');
                    if (slash < 0 || !_routes.TryGetValue(req.Path.Substring(0, slash) + "/*", out handler))
                    {
                        Console.WriteLine("[server] unknown path: " + req.Path);
                        throw new Refused("unknown path " + req.Path, 404);
                    }
                }
            }
            object result;
            lock (State)
            {
                result = handler(req);
            }
            Reply raw = result as Reply;
            return raw ?? Json(200, new JsonObject { ["payload"] = (JsonNode)result });
        }

        private static Reply Json(int status, JsonNode body)
        {
            return new Reply { Status = status, ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(body.ToJsonString(JsonOut)) };
        }

        private static Reply ServeFile(string root, string rel)
        {
            string full = Path.GetFullPath(Path.Combine(root, rel));
            if (!full.StartsWith(Path.GetFullPath(root) + Path.DirectorySeparatorChar) || !File.Exists(full))
            {
                throw new Refused("no such file", 404);
            }
            return new Reply { Body = File.ReadAllBytes(full), ContentType = full.EndsWith(".json") ? "application/json" : "application/octet-stream" };
        }

        private static Request Parse(HttpListenerRequest http)
        {
            Request req = new Request();
            string raw = http.RawUrl;
            int q = raw.IndexOf('?');
            string path = q < 0 ? raw : raw.Substring(0, q);
            req.Path = string.Join("/", Uri.UnescapeDataString(path).Split('/', StringSplitOptions.RemoveEmptyEntries));
            req.Base = "http://" + http.Url.Authority;
            if (q >= 0)
            {
                ParsePairs(raw.Substring(q + 1), req.Args, false);
            }
            if (!http.HasEntityBody)
            {
                return req;
            }
            MemoryStream ms = new MemoryStream();
            http.InputStream.CopyTo(ms);
            byte[] body = ms.ToArray();
            string type = http.ContentType ?? "";
            if (type.StartsWith("multipart/form-data"))
            {
                ParseMultipart(body, type.Substring(type.IndexOf("boundary=") + 9).Trim('"'), req);
            }
            else
            {
                ParsePairs(Encoding.UTF8.GetString(body), req.Args, true);
            }
            return req;
        }

        private static void ParsePairs(string text, Dictionary<string, string> into, bool form)
        {
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq);
                string v = eq < 0 ? "" : pair.Substring(eq + 1);
                into[form ? WebUtility.UrlDecode(k) : Uri.UnescapeDataString(k)] = form ? WebUtility.UrlDecode(v) : Uri.UnescapeDataString(v);
            }
        }

        private static void ParseMultipart(byte[] body, string boundary, Request req)
        {
            byte[] marker = Encoding.ASCII.GetBytes("--" + boundary);
            int pos = IndexOf(body, marker, 0);
            while (pos >= 0)
            {
                int start = pos + marker.Length + 2;
                int next = IndexOf(body, marker, start);
                if (next < 0 || start >= body.Length)
                {
                    break;
                }
                int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                int dataStart = headEnd + 4;
                byte[] data = new byte[Math.Max(0, next - 2 - dataStart)];
                Array.Copy(body, dataStart, data, 0, data.Length);
                string name = Between(head, "name=\"", "\"");
                if (head.Contains("filename="))
                {
                    req.Files[name] = data;
                }
                else
                {
                    req.Args[name] = Encoding.UTF8.GetString(data);
                }
                pos = next;
            }
        }

        private static string Between(string s, string a, string b)
        {
            int i = s.IndexOf(a) + a.Length;
            return s.Substring(i, s.IndexOf(b, i) - i);
        }

        private static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j])
                {
                    j++;
                }
                if (j == needle.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        public static byte[] BlankPng()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", new byte[] { 0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0 });
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
            {
                zs.Write(new byte[] { 0, 255, 255, 255, 0 });
            }
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] td = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(td, 0);
            data.CopyTo(td, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in td)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            crc = ~crc;
            s.Write(BigEndian((uint)data.Length));
            s.Write(td);
            s.Write(BigEndian(crc));
        }

        private static byte[] BigEndian(uint v)
        {
            return new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 7071;
            string data = Path.Combine(AppContext.BaseDirectory, "Data");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--data")
                {
                    data = args[i + 1];
                }
            }
            GameServer server = new GameServer(data);
            server.Start(port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
