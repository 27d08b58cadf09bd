/*
 * Carries one game-progress statistics event and serializes it into the JSON that
 * QuickAndroid.SubmitStatData sends to the native submitGameData method. dataType is meant to hold
 * one of the TYPE_ constants. The other fields describe the role and server at the moment of the
 * event.
 */
using System.Collections.Generic;

namespace DranoZa
{
    public class StatData
    {


        /// <summary>
        /// These strings are the accepted values for dataType. The setter itself does not check
        /// them.
        /// </summary>
        public const string TYPE_SELECT_SERVER = "select_server";

        public const string TYPE_CREATE_ROLE = "create_role";

        public const string TYPE_ENTER_GAME = "enter_game";/*进入游戏*/

        public const string TYPE_LEVEL_UP = "level_up";/*角色升级*/

        public const string TYPE_EXIT_GAME = "exit_game";

        public const string TYPE_PAY = "pay";


        public StatData()
        {
        }

        public string dataType
        {
            get;set;
        }
        public string roleID
        {
            get; set;
        }
        public string roleName
        {
            get; set;
        }
        /// <summary>
        /// An int here, while PayParams.serverID is a string.
        /// </summary>
        public int serverID
        {
            get; set;
        }
        public string serverName
        {
            get; set;
        }
        /// <summary>
        /// Stays 0 when unset, and that 0 is still sent.
        /// </summary>
        public int level
        {
            get; set;
        }
        public string expansion
        {
            get;set;
        }

        /// <summary>
        /// Writes all seven keys every time. Unset strings appear as null, and level and serverID
        /// appear as 0.
        /// </summary>
        public string ToJsonStr()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            data.Add("dataType", dataType);
            data.Add("level", level);
            data.Add("roleID", roleID);
            data.Add("roleName", roleName);
            data.Add("serverID", serverID);
            data.Add("serverName", serverName);
            data.Add("expansion", expansion);
            return Common.MiniJSON.Json.Serialize(data);
        }

    }
}
