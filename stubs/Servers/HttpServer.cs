// Stand-in for the game's servers: a tiny HTTP/1.1 server on 127.0.0.1 for the OSS, login and
// short-link stand-ins. The client only sends GETs with a query string (through WWW); each request
// gets one JSON reply (or a redirect) and the connection is closed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Common.MiniJSON;

namespace Servers
{
    public abstract class HttpServer : Listener
    {
        protected HttpServer(ServerHost host, string name) : base(host, name) { }

        /// <summary>
        /// Answers one request: <paramref name="endpoint"/> is the last segment of the path (e.g.
        /// "server_list"), the query is URL-decoded. Returns the JSON value to send, a Uri to
        /// redirect to (302), or null for an unknown endpoint (404). Runs under the State lock.
        /// </summary>
        protected abstract object Handle(string endpoint, Dictionary<string, string> query);

        protected override void Accepted(Socket sock)
        {
            ThreadPool.QueueUserWorkItem(_ => Serve(sock));
        }

        private void Serve(Socket sock)
        {
            using (NetworkStream stream = new NetworkStream(sock, true))
            {
                try
                {
                    sock.ReceiveTimeout = 10000;
                    string head = ReadHead(stream);
                    if (head == null)
                        return;
                    string[] lines = head.Split(new[] { "\r\n" }, StringSplitOptions.None);
                    string[] requestLine = lines[0].Split(' ');
                    if (requestLine.Length < 2)
                        return;
                    SkipBody(stream, lines);
                    string target = requestLine[1];
                    int q = target.IndexOf('?');
                    string path = q < 0 ? target : target.Substring(0, q);
                    string endpoint = path.TrimEnd('/');
                    endpoint = endpoint.Substring(endpoint.LastIndexOf('/') + 1);
                    Dictionary<string, string> query = ParseQuery(q < 0 ? string.Empty : target.Substring(q + 1));

                    object reply;
                    lock (State)
                    {
                        reply = Handle(endpoint, query);
                    }
                    Uri location = reply as Uri;
                    string json = reply == null ? "{\"return_code\":-404}" : location != null ? string.Empty : Json.Serialize(reply);
                    ServerHost.Log(Name + ": " + requestLine[0] + " " + path + " -> " + (location != null ? "302 " + location : json));
                    WriteReply(stream, reply == null ? "404 Not Found" : location != null ? "302 Found" : "200 OK", json, location);
                }
                catch (Exception e)
                {
                    ServerHost.Log(Name + ": request failed: " + e.Message);
                }
            }
        }

        // The request line and headers, up to the blank line.
        private static string ReadHead(NetworkStream stream)
        {
            MemoryStream buf = new MemoryStream();
            int matched = 0;
            byte[] end = { 13, 10, 13, 10 };
            while (matched < 4)
            {
                int b = stream.ReadByte();
                if (b < 0 || buf.Length > 65536)
                    return null;
                buf.WriteByte((byte)b);
                matched = b == end[matched] ? matched + 1 : (b == 13 ? 1 : 0);
            }
            return Encoding.ASCII.GetString(buf.GetBuffer(), 0, (int)buf.Length - 4);
        }

        private static void SkipBody(NetworkStream stream, string[] headers)
        {
            int length = 0;
            foreach (string h in headers)
            {
                if (h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    int.TryParse(h.Substring(15).Trim(), out length);
            }
            byte[] skip = new byte[4096];
            while (length > 0)
            {
                int n = stream.Read(skip, 0, Math.Min(skip.Length, length));
                if (n <= 0)
                    return;
                length -= n;
            }
        }

        private static void WriteReply(NetworkStream stream, string status, string json, Uri location)
        {
            byte[] body = Encoding.UTF8.GetBytes(json);
            string head = "HTTP/1.1 " + status + "\r\n"
                + (location != null ? "Location: " + location.AbsoluteUri + "\r\n" : string.Empty)
                + "Content-Type: application/json; charset=utf-8\r\n"
                + "Content-Length: " + body.Length + "\r\n"
                + "Connection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }

        /// <summary>name=value pairs split on '&amp;', '+' read as a space, %XX decoded (UTF-8).</summary>
        public static Dictionary<string, string> ParseQuery(string query)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string pair in query.Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int eq = pair.IndexOf('=');
                string name = Decode(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? string.Empty : Decode(pair.Substring(eq + 1));
                result[name] = value;
            }
            return result;
        }

        private static string Decode(string s)
        {
            return WebUtility.UrlDecode(s);
        }

        /// <summary>The query value, or "" when it is missing.</summary>
        protected static string Arg(Dictionary<string, string> query, string name)
        {
            string v;
            return query.TryGetValue(name, out v) ? v : string.Empty;
        }
    }
}
