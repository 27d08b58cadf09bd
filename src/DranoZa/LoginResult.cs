/*
 * Holds the account data that CallbackHandler parses from a login or account-switch message:
 * session id, channel, platform and a free-form expansion string. It can write all four back out
 * as one JSON object.
 */
using System.Collections.Generic;

namespace DranoZa
{
    public class LoginResult
    {
        public LoginResult()
        {

        }

        public string sid
        {
            get; set;
        }
        public string expansion
        {
            get; set;
        }
        public string channel
        {
            get;set;
        }
        public string platform
        {
            get;set;
        }



        /// <summary>
        /// Writes all four keys even when they are null, in the order sid, channel, platform,
        /// expansion.
        /// </summary>
        public string ToJsonStr(){

            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("sid", sid);
            data.Add("channel", channel);
            data.Add("platform", platform);
            data.Add("expansion",expansion);
            return Common.MiniJSON.Json.Serialize(data);
        }
    }
}
