// Stand-in for the outside short-link service that AccountInfo.CreateSinaShortUrl asks
// (ExportSetting.ShortUrlServiceUrl): .../shorten.json?source=KEY&url_long=LINK answers
// [{"url_short": ..., "url_long": ..., "type": 0}], url_short a new link on this server for that long
// link (State.ShortLinks); asking for the short link redirects (302) to the long one. The source
// (app key) is not checked.
using System;
using System.Collections.Generic;

namespace Servers
{
    public sealed class ShortUrlServer : HttpServer
    {
        public ShortUrlServer(ServerHost host) : base(host, "shorturl") { }

        protected override object Handle(string endpoint, Dictionary<string, string> query)
        {
            if (endpoint == "shorten.json")
            {
                string code = (State.ShortLinks.Count + 1).ToString();
                State.ShortLinks[code] = Arg(query, "url_long");
                Dictionary<string, object> link = new Dictionary<string, object>();
                link["url_short"] = "http://127.0.0.1:" + Port + "/" + code;
                link["url_long"] = State.ShortLinks[code];
                link["type"] = 0;
                return new List<object> { link };
            }
            string longUrl;
            return State.ShortLinks.TryGetValue(endpoint, out longUrl) ? new Uri(longUrl) : null;
        }
    }
}
