/*
 * Holds one server entry from the server-list reply and can write it back as JSON. Parse copies
 * each known key that is present and leaves the rest untouched, so a fresh object keeps null
 * strings, port 0 and state value 0 for missing keys. ToJsonStr uses the same keys and writes port
 * and state as strings, the form Parse reads back.
 */
using System.Collections.Generic;

/// <summary>
/// 服务端列表信息.
/// </summary>
namespace Common.OSS
{
    public class ServerInfo
    {
        private string _id;                 //区服ID
        private string _name;               //区服名称
        private string _ip;                 //区服IP
        private string _domain;             //域名 网关域名/IP + 网关端口
        private int _port;                  //玩家登录端口
        private string _desc;               //描述
        private ServerState _state;         //区服状态

        public ServerInfo()
        {
        }

        public string ID
        {
            get { return _id; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string IP
        {
            get { return _ip; }
        }

        public string Domain
        {
            get { return _domain; }
        }

        public int Port
        {
            get { return _port; }
        }

        public string Desc
        {
            get { return _desc; }
        }

        public ServerState State
        {
            get { return _state; }
        }

        /// <summary>
        /// Every value must be a string, since each is cast directly; server_port and server_state
        /// also go through int.Parse, which throws on non-numeric text.
        /// </summary>
        public void Parse(Dictionary<string, object> data)
        {
            if (data.ContainsKey("server_id"))
            {
                _id = (string)data["server_id"];
            }
            if (data.ContainsKey("server_name"))
            {
                _name = (string)data["server_name"];
            }
            if (data.ContainsKey("server_ip"))
            {
                _ip = (string)data["server_ip"];
            }
            if (data.ContainsKey("server_domain"))
            {
                _domain = (string)data["server_domain"];
            }
            if (data.ContainsKey("server_port"))
            {
                _port = int.Parse((string)data["server_port"]);
            }
            if (data.ContainsKey("server_memo"))
            {
                _desc = (string)data["server_memo"];
            }
            if (data.ContainsKey("server_state"))
            {
                // The number is cast to ServerState without a range check, so values outside the
                // enum are kept as they are.
                _state = (ServerState)int.Parse((string)data["server_state"]);
            }
        }
        
		/// <summary>
		/// All seven keys are always written, with null for strings that were never set; _port and
		/// _state become decimal strings, e.g. port 8001 gives "8001".
		/// </summary>
		public string ToJsonStr()
        {
			Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("server_id", _id);
            dict.Add("server_name", _name);
            dict.Add("server_ip", _ip);
            dict.Add("server_domain", _domain);
            dict.Add("server_port", _port.ToString());
            dict.Add("server_memo", _desc);
            dict.Add("server_state", ((int)_state).ToString());
            return MiniJSON.Json.Serialize(dict);
        }
    }
}
