/*
 * Defines opcode constants for server-side messages in four classes, each covering its own numeric
 * range: 12000–12034, 11000–11124, 10001–10011 and 13001–13002. Each class is a separate scope, so
 * one name, such as GW_PONG, can carry a different number in each class. HEART_BEAT is 0 in both
 * the game-server set and the gateway set, as it is in ClientCmdsCodes. These are compile-time
 * constants, so code that uses them has the number built into it when it is compiled.
 */
using Common.Net;

namespace Game
{
    /// <summary>
    /// A contiguous range from 12000 to 12034 with no gaps, so the next free value is 12035.
    /// </summary>
    public class ServerCSCmdsCodes
    {
        public const short GW_PONG = 12000;
        public const short GS_PING = 12001;
        public const short LOGINGUEST = 12002;
        public const short LOGINTOKEN = 12003;
        public const short BINDACCOUNT = 12004;
        public const short GS_REGISTER = 12005;
        public const short GETDATA = 12006;
        public const short USER_PROPUPDATE = 12007;
        public const short USER_LOGOUT = 12008;
        public const short WEB_PING = 12009;
        public const short WEB_TEST = 12010;
        public const short SETNAME = 12011;
        public const short OSSLOG = 12012;
        public const short WEB_DOWNLOAD = 12013;
        public const short USER_DAILYPROPUPDATE = 12014;
        public const short USER_WEEKLYPROPUPDATE = 12015;
        public const short ADD_FIGHTRECORD = 12016;
        public const short WEB_ADDMONEY = 12017;
        public const short GS_GETTOP = 12018;
        public const short ADD_ACHIEVEMENTRECORD = 12019;
        public const short UPDATE_ACHIEVEMENTRECORD = 12020;
        public const short ADD_USERRELATIONSHIP = 12021;
        public const short DEL_USERRELATIONSHIP = 12022;
        public const short GET_USERRELATIONSHIP = 12023;
        public const short GET_SIMPLEUSERINFO = 12024;
        public const short GET_DETAILUSERINFO = 12025;
        public const short GET_SIMPLEUSERINFOBYSHAKE = 12026;
        public const short GET_SIMPLEUSERINFOBYRADER = 12027;
        public const short GET_SIMPLEUSERINFOLISTBYCONSTELLATION = 12028;
        public const short SET_USERDATAFORJOINGAME = 12029;
        public const short GETDATA_FOR_JOINGAME = 12030;
        public const short CHECK_USERISBLACK = 12031;
        public const short UPDATE_INSTRUMENTSRECORD = 12032;
        public const short ADD_TAKEINSTRUMENTSRECORD = 12033;
        public const short DEL_TAKEINSTRUMENTSRECORD = 12034;
    }

    /// <summary>
    /// Uses two main series, 11000–11009 and 11100–11124, plus the blocks 11025–11028, 11030–11034
    /// and 11040–11046, which lie between them. None of these overlap. A new value must be checked
    /// against all of the blocks, not only against its neighbours in the source.
    /// </summary>
    public class ServerGSCmdsCodes
    {
        public const short HEART_BEAT = 0;

        public const short GW_PONG = 11000;
        public const short CS_PONG = 11001;
        public const short LOGIN = 11002;
        public const short LOGOUT = 11003;
        public const short CS_USERPROP = 11004;
        public const short UPDATEGUID = 11005;
        public const short UPDATEUSERNAME = 11006;
        public const short ADDSHARECOUNT = 11007;
        public const short GMADDMONEY = 11008;
        public const short CLIENT_LOGIN_GS = 11009;

        public const short ENTERGAME = 11100;
        public const short CHANGEDIR = 11101;
        public const short SPEEDUP = 11102;
        public const short GMCMD = 11103;
        public const short SETGENDER = 11104;
        public const short SETCONSTELLATION = 11105;
        public const short SETICON = 11106;
        public const short REBORN = 11107;
        public const short BACKHALL = 11108;
        public const short BUYSKIN = 11109;
        public const short GETSHAREREWARD = 11110;
        public const short SETSKIN = 11111;
        public const short SETNICKNAME = 11112;
        public const short NOTIFYLOG = 11113;
        public const short GETTOPLIST = 11114;
        public const short SETDESIGNATION = 11115;
        public const short GETACHIEVEMENT = 11116;
        public const short ADDUSERRELATIONSHIP = 11117;
        public const short GETUSERRELATIONSHIP = 11118;
        public const short GETSIMPLEINFO = 11119;
        public const short GETDETAILINFO = 11120;
        public const short SEARCH_BY_SHAKE = 11121;
        public const short SEARCH_BY_RADAR = 11122;
        public const short SEARCH_BY_CONSTELLATION = 11123;
        public const short JOINGAME_BY_USER = 11124;


        /// <summary>
        /// These values are in the 110xx range even though they are declared after the 111xx block.
        /// Only the values matter, not where they appear in the file.
        /// </summary>
        public const short JOINGAME_CS_USERPROP = 11025;
        public const short CHANGEUSERGSIDX = 11026;
        public const short DELETEOLDGSUSERDATA = 11027;
        public const short USER_IN_BLACK = 11028;

        public const short BUY_INSTRUMENTS = 11030;
        public const short TAKE_INSTRUMENTS = 11031;
        public const short CANCEL_INSTRUMENTS = 11032;
        public const short USE_INSTRUMENTS = 11033;
        public const short GET_TAKE_INSTRUMENTS = 11034;

        public const short REPORT_GOLDCOIN = 11040;
        public const short REPROT_CLIENTGAME = 11041;
        public const short ENTERGAME_BYID = 11042;

        public const short USE_GIFTCODE = 11043;
        public const short WATCH_AD_END = 11044;
        public const short UPLOAD_AD_DATA = 11045;
        public const short ADD_PROP_VALUE = 11046;
    }

    /// <summary>
    /// Contains HEART_BEAT at 0, then 10001–10011 with no gaps.
    /// </summary>
    public class ServerGWCmdsCodes
    {
        public const short HEART_BEAT = 0;
        public const short LOGIN_GUEST = 10001;
        public const short LOGIN_PLATFORM = 10002;
        public const short BIND_ACCOUNT = 10003;
        public const short GS_PING = 10004;
        public const short CS_PING = 10005;
        public const short GS_REGISTER = 10006;
        public const short CS_LOGINRSP = 10007;
        public const short SETNAME = 10008;
        public const short CS_REGISTER = 10009;
        public const short CS_CHANGEGSINDEX = 10010;
        public const short CS_UPDATEUSERGSINDEX = 10011;
    }

    /// <summary>
    /// Contains only 13001 and 13002.
    /// </summary>
    public class ServerWebCmdsCodes
    {
        public const short CS_PONG = 13001;
        public const short CS_TESTRSP = 13002;
    }
}
