/*
 * Signs and sends the game's server queries (server list, notice, version, patch, ads) as GET URLs
 * and turns the JSON replies into typed results. Each query appends its parameters, a timestamp
 * and a sign to the given url. The sign is a slice of the hash of those values joined with _key,
 * so Init must run first to set _key, _platformID and _serverPageRows. ResLoader.LoadTxt downloads
 * the reply, and the callback parses it with MiniJSON and routes on return_code: 1 is success, and
 * for ads -10001 also yields an empty list. Other failures reach onError with the reply's code, or
 * with -99999 when the code is absent or the download failed.
 */
using System;
using System.Collections.Generic;
using Common.Log;
using Common.MiniJSON;
using Common.Res;
using Common.Utils;

namespace Common.OSS
{
	/// <summary>
	/// Oss管理器.
	/// </summary>
    public class OssMgr
    {
        /// <summary>
        /// Appended last to every sign input and never sent in the URL itself.
        /// </summary>
        private string _key = string.Empty;
        /// <summary>
        /// Sent as partner_id and mixed into the sign of every query except QueryPatch.
        /// </summary>
        private string _platformID = string.Empty;
        /// <summary>
        /// Rows per page for QueryServerList, sent as page_row; stays 10 until Init replaces it.
        /// </summary>
        private int _serverPageRows = 10;

        private OssMgr()
        {
            
        }

        /// <summary>
        /// Created once when the type initializes; Instance just returns it.
        /// </summary>
        public static OssMgr s_instance = new OssMgr();
        public static OssMgr Instance
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// Must run before any query, since every sign reads these fields; calling it again affects
        /// only later queries.
        /// </summary>
        public void Init(string key, string platformID, int pageRows)
        {
            _key = key;
            _platformID = platformID;
            _serverPageRows = pageRows;
        }

        /// <summary>
        /// Requests one page of the server list. The sign input order is curPage, page rows,
        /// version, platform ID, timestamp, key: for page 2, 10 rows, version 1.0, platform p,
        /// timestamp 123 and key k it is "2101.0p123k". Any change to this order or to these values
        /// changes the sign. onLoaded receives total_row (0 if missing) and the parsed page.
        /// </summary>
        public void QueryServerList(string url, string version, int curPage, Action<int, List<ServerInfo>> onLoaded, Action<int> onError)
        {
            // One timestamp feeds both the sign and the URL, so the two always agree.
            var ts = TimeUtil.GetTimestamp(DateTime.Now);
            var md5Original = string.Format("{0}{1}{2}{3}{4}{5}", curPage, _serverPageRows, version, _platformID, ts, _key);
            // The sign is the 24 characters starting at index 3 of the generated key; Substring
            // throws if that string is shorter than 27 characters. The other queries take the same
            // slice.
            var md5 = MD5HashGenerator.GenerateKeyFromString(md5Original).Substring(3, 24);

            var sb = new System.Text.StringBuilder();
            // Carries the same values as the sign, each under its own query name, with the sign
            // last.
            sb.Append(url).Append("?current_page=").Append(curPage).Append("&page_row=").Append(_serverPageRows)
                .Append("&version=").Append(version).Append("&partner_id=").Append(_platformID)
                .Append("&timestamp=").Append(ts).Append("&sign=").Append(md5);

            // If an identical URL is already downloading, LoadTxt logs and drops this call, so
            // neither callback runs.
            ResLoader.LoadTxt(sb.ToString(),
            (text) =>
            {
                // A reply that is not a JSON object becomes an empty dictionary, so it reaches the
                // default branch with code -99999 instead of throwing here.
                var dic = Json.Deserialize(text) as Dictionary<string, object> ?? new Dictionary<string, object>();
                int code = -99999;
                string msg = string.Empty;
                int totalRow = 0;
                // Each field is read only if present: a missing return_code keeps -99999 and a
                // missing total_row reports 0.
                if (dic.ContainsKey("return_code")) code = (int)dic["return_code"];
                if (dic.ContainsKey("return_msg")) msg = (string)dic["return_msg"];
                if (dic.ContainsKey("total_row")) totalRow = (int)dic["total_row"];
                switch (code)
                {
                    // Success also needs server_info; a success code without it is logged with the
                    // raw text and reported to onError as code 1.
                    case 1:
                        {
                            if (dic.ContainsKey("server_info"))
                            {
                                var info = new List<ServerInfo>();
                                // Each element must be a JSON object; ServerInfo.Parse fills one
                                // entry per element, and the list keeps the server's order.
                                var list = (List<object>)dic["server_info"];
                                info.Clear();
                                for (int i = 0; i < list.Count; ++i)
                                {
                                    var server = new ServerInfo();
                                    server.Parse((Dictionary<string, object>)list[i]);
                                    info.Add(server);
                                }
                                if (onLoaded != null)
                                {
                                    onLoaded(totalRow, info);
                                }
                            }
                            else
                            {
                                Logger.Error("json string error, str=" + text);
                                if (onError != null) onError(code);
                            }
                            break;
                        }
                    default:
                        {
                            Logger.Error("query server list error, code=" + code + ", msg=" + msg);
                            if (onError != null) onError(code);
                            break;
                        }
                }
            }, 
            () =>
            {
                // On download failure nothing is logged unless onError is set; in that case the
                // request URL is logged and -99999 is reported.
                if (onError != null)
                {
                    Logger.Error(sb.ToString());
                    onError(-99999);
                }
            });
        }

        /// <summary>
        /// Fetches the notice for a language. The sign covers only platform ID, timestamp and key,
        /// so lang is sent unsigned and can vary without changing the sign.
        /// </summary>
        public void QueryNoticeInfo(string url, string lang, Action<NoticeInfo> onLoaded, Action<int> onError)
        {
            var ts = TimeUtil.GetTimestamp(DateTime.Now);
            var md5Original = string.Format("{0}{1}{2}", _platformID, ts, _key);
            var md5 = MD5HashGenerator.GenerateKeyFromString(md5Original).Substring(3, 24);

            var sb = new System.Text.StringBuilder();
            sb.Append(url).Append("?partner_id=").Append(_platformID)
                .Append("&timestamp=").Append(ts).Append("&sign=").Append(md5).Append("&lang=").Append(lang);

            ResLoader.LoadTxt(sb.ToString(),
            (text) =>
            {
                var dic = Json.Deserialize(text) as Dictionary<string, object> ?? new Dictionary<string, object>();
                int code = -99999;
                string msg = string.Empty;
                if (dic.ContainsKey("return_code")) code = (int)dic["return_code"];
                if (dic.ContainsKey("return_msg")) msg = (string)dic["return_msg"];
                switch (code)
                {
                    case 1:
                        {
                            // NoticeInfo.Parse receives the whole top-level reply, not a
                            // sub-object.
                            var info = new NoticeInfo();
                            info.Parse(dic);
                            if (onLoaded != null)
                            {
                                onLoaded(info);
                            }
                            break;
                        }
                    default:
                        {
                            Logger.Error("query notice info error, code=" + code + ", msg=" + msg);
                            if (onError != null) onError(code);
                            break;
                        }
                }
            },
            () =>
            {
                if (onError != null)
                {
                    Logger.Error(sb.ToString());
                    onError(-99999);
                }
            });
        }

        /// <summary>
        /// Asks whether this client version needs an upgrade. The sign input is platform ID,
        /// version, timestamp, key, so version sits after the platform here, not before it as in
        /// the server-list sign.
        /// </summary>
        public void QueryVersion(string url, string version, Action<VersionInfo> onLoaded, Action<int> onError)
        {
            var ts = TimeUtil.GetTimestamp(DateTime.Now);
            var md5Original = string.Format("{0}{1}{2}{3}", _platformID, version, ts, _key);
            var md5 = MD5HashGenerator.GenerateKeyFromString(md5Original).Substring(3, 24);

            var sb = new System.Text.StringBuilder();
            sb.Append(url).Append("?partner_id=").Append(_platformID).Append("&version=").Append(version)
                .Append("&timestamp=").Append(ts).Append("&sign=").Append(md5);

            ResLoader.LoadTxt(sb.ToString(),
            (text) =>
            {
                var dic = Json.Deserialize(text) as Dictionary<string, object> ?? new Dictionary<string, object>();
                int code = -99999;
                string msg = string.Empty;
                if (dic.ContainsKey("return_code")) code = (int)dic["return_code"];
                if (dic.ContainsKey("return_msg")) msg = (string)dic["return_msg"];
                switch (code)
                {
                    case 1:
                        {
                            // VersionInfo.Parse reads update_flag and update_url from the top
                            // level of the reply.
                            var info = new VersionInfo();
                            info.Parse(dic);
                            if (onLoaded != null)
                            {
                                onLoaded(info);
                            }
                            break;
                        }
                    default:
                        {
                            Logger.Error("query version info error, code=" + code + ", msg=" + msg);
                            // Also logs the full request URL, timestamp and sign included, to help
                            // match it against the server side.
                            Logger.Error("reqUrl=" + sb.ToString());
                            if (onError != null) onError(code);
                            break;
                        }
                }
            },
            () =>
            {
                if (onError != null)
                {
                    Logger.Error(sb.ToString());
                    onError(-99999);
                }
            });
        }

        /// <summary>
        /// Looks up the patch for a version. This is the only query without partner_id, and it is
        /// signed from version, timestamp and key.
        /// </summary>
        public void QueryPatch(string url, string version, Action<PatchInfo> onLoaded, Action<int> onError)
        {
            var ts = TimeUtil.GetTimestamp(DateTime.Now);
            var md5Original = string.Format("{0}{1}{2}", version, ts, _key);
            var md5 = MD5HashGenerator.GenerateKeyFromString(md5Original).Substring(3, 24);

            var sb = new System.Text.StringBuilder();
            sb.Append(url).Append("?version=").Append(version).Append("&timestamp=").Append(ts).Append("&sign=").Append(md5);
            ResLoader.LoadTxt(sb.ToString(),
            (text) =>
            {
                var dic = Json.Deserialize(text) as Dictionary<string, object> ?? new Dictionary<string, object>();
                int code = -99999;
                string msg = string.Empty;
                if (dic.ContainsKey("return_code")) code = (int)dic["return_code"];
                if (dic.ContainsKey("return_msg")) msg = (string)dic["return_msg"];
                switch (code)
                {
                    case 1:
                        {
                            // PatchInfo.Parse reads max_version, source_md5 and source_url from
                            // the top level.
                            var info = new PatchInfo();
                            info.Parse(dic);
                            if (onLoaded != null)
                            {
                                onLoaded(info);
                            }
                            break;
                        }
                    default:
                        {
                            Logger.Error("query version info error, code=" + code + ", msg=" + msg);
                            Logger.Error("reqUrl=" + sb.ToString());
                            if (onError != null) onError(code);
                            break;
                        }
                }
            },
            () =>
            {
                if (onError != null)
                {
                    Logger.Error(sb.ToString());
                    onError(-99999);
                }
            });
        }

        /// <summary>
        /// Fetches ad URLs, signed like QueryNoticeInfo from platform ID, timestamp and key, but
        /// with no lang parameter.
        /// </summary>
        public void QueryAds(string url, Action<List<string>> onLoaded, Action<int> onError)
        {
            var ts = TimeUtil.GetTimestamp(DateTime.Now);
            var md5Original = string.Format("{0}{1}{2}", _platformID, ts, _key);
            var md5 = MD5HashGenerator.GenerateKeyFromString(md5Original).Substring(3, 24);

            var sb = new System.Text.StringBuilder();
            sb.Append(url).Append("?partner_id=").Append(_platformID).Append("&timestamp=").Append(ts)
                .Append("&sign=").Append(md5);
            ResLoader.LoadTxt(sb.ToString(),
            (text) =>
            {
                var dic = Json.Deserialize(text) as Dictionary<string, object> ?? new Dictionary<string, object>();
                int code = -99999;
                string msg = string.Empty;
                if (dic.ContainsKey("return_code")) code = (int)dic["return_code"];
                if (dic.ContainsKey("return_msg")) msg = (string)dic["return_msg"];
                switch (code)
                {
                    case 1:
                        {
                            var list = new List<string>();
                            // Success without advert_list still calls onLoaded, with an empty
                            // list.
                            if (dic.ContainsKey("advert_list"))
                            {
                                string advertList = (string)dic["advert_list"];
                                // advert_list is one comma-separated string: "a.png,b.png" gives
                                // two entries. Entries are not trimmed, and an empty string gives
                                // one empty entry.
                                string[] urls = advertList.Split(',');
                                for (int i = 0; i < urls.Length; ++i)
                                {
                                    list.Add(urls[i]);
                                }
                            }
                            if (onLoaded != null)
                            {
                                onLoaded(list);
                            }
                            break;
                        }
                    // -10001 counts as "no ads": onLoaded gets an empty list and nothing is
                    // logged.
                    case -10001:
                        {
                            if (onLoaded != null) onLoaded(new List<string>());
                            break;
                        }
                    default:
                        {
                            Logger.Error("query ads info error, code=" + code + ", msg=" + msg);
                            Logger.Error("reqUrl=" + sb.ToString());
                            if (onError != null) onError(code);
                            break;
                        }
                }
            },
            () =>
            {
                if (onError != null)
                {
                    Logger.Error(sb.ToString());
                    onError(-99999);
                }
            });
        }
    }
}
