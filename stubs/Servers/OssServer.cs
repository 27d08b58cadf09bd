// Stand-in for the game's servers: the OSS HTTP server (version, patch, server list, ads, notice;
// reference/protocol.md 1.3). Signatures are not checked. Numbers the client reads with
// int.Parse are sent as strings, return_code and total_row as integers.
using System.Collections.Generic;

namespace Servers
{
    public sealed class OssServer : HttpServer
    {
        /// <summary>update_flag of /package_update: "0" none, "1" optional, "2" forced.</summary>
        public string UpdateFlag = "0";
        public string UpdateUrl = string.Empty;
        /// <summary>server_state of the one server: 6 is RECOMMAND, 7 MAINTAIN.</summary>
        public int ServerStateValue = 6;
        public string ServerName = "Local";
        public string NoticeTitle = "Notice";
        public string NoticeContent = "Welcome to the local test server. Log in as a guest, or register an account.";
        /// <summary>While above 0, each request is answered with return_code -1 and this is lowered.</summary>
        public int FailNext;

        public OssServer(ServerHost host) : base(host, "oss") { }

        protected override Dictionary<string, object> Handle(string endpoint, Dictionary<string, string> query)
        {
            Dictionary<string, object> r = new Dictionary<string, object>();
            if (FailNext > 0)
            {
                FailNext--;
                r["return_code"] = -1;
                r["return_msg"] = "failing on request";
                return r;
            }
            r["return_code"] = 1;
            switch (endpoint)
            {
                case "package_update":
                    r["update_flag"] = UpdateFlag;
                    r["update_url"] = UpdateUrl;
                    return r;
                case "package_list":
                    return r;
                case "server_list":
                    Dictionary<string, object> server = new Dictionary<string, object>();
                    server["server_id"] = "1";
                    server["server_name"] = ServerName;
                    server["server_ip"] = "127.0.0.1";
                    server["server_domain"] = "127.0.0.1";
                    server["server_port"] = Host.MainPort.ToString();
                    server["server_memo"] = string.Empty;
                    server["server_state"] = ServerStateValue.ToString();
                    r["total_row"] = 1;
                    r["server_info"] = new List<object> { server };
                    return r;
                case "partner_advert":
                    // No advert_list: no ad network is set up.
                    return r;
                case "partner_notice":
                    r["partner_name"] = Arg(query, "partner_id");
                    r["notice_title"] = NoticeTitle;
                    r["notice_content"] = NoticeContent;
                    return r;
            }
            return null;
        }
    }
}
