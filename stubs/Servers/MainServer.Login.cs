// Stand-in for the game's servers: the main server's log-in opcodes (reference/protocol.md 4, 5
// and 6.2-6.3): guest and platform login, bind, rename, nickname.
using System;
using Game;

namespace Servers
{
    public sealed partial class MainServer
    {
        // LOGIN_FAILED codes the client tells apart (ClientCmds.LoginFailed).
        public const short LOGIN_NO_ACCOUNT = 1;
        public const short LOGIN_WRONG_PASSWORD = 2;
        public const short LOGIN_BANNED = 3;
        public const short LOGIN_ERROR = 4;

        // BIND_RESULT codes (ClientCmds.BindResult): 0 bound, 2 already bound, else an error.
        public const short BIND_OK = 0;
        public const short BIND_NO_PLAYER = 1;
        public const short BIND_TAKEN = 2;

        // UPDATE_UNAME codes (ClientCmds.UpdateUName): 0 renamed, 1 name too short.
        public const short UNAME_OK = 0;
        public const short UNAME_SHORT = 1;

        /// <summary>10001 LOGIN_GUEST: str deviceId, str "android", str partnerId.</summary>
        [Op(10001)]
        private void LoginGuest(Conn c, Msg m)
        {
            string deviceId = m.Str();
            if (deviceId.Length == 0)
            {
                c.Reply(m, ClientCmdsCodes.LOGIN_FAILED, LOGIN_ERROR, "no device id");
                return;
            }
            LogIn(c, m, "Device", deviceId);
        }

        /// <summary>
        /// 10002 LOGIN_PLATFORM: str pid, str guid, str "android", str partnerId. The player of
        /// that login, created at its first login; an "Alrelix" login must be an account of the
        /// login server.
        /// </summary>
        [Op(10002)]
        private void LoginPlatform(Conn c, Msg m)
        {
            string pid = m.Str();
            string guid = m.Str();
            if (pid.Length == 0 || guid.Length == 0)
            {
                c.Reply(m, ClientCmdsCodes.LOGIN_FAILED, LOGIN_ERROR, "no platform or user id");
                return;
            }
            if (pid == "Alrelix" && !State.Accounts.ContainsKey(guid))
            {
                c.Reply(m, ClientCmdsCodes.LOGIN_FAILED, LOGIN_NO_ACCOUNT, "no such account");
                return;
            }
            LogIn(c, m, pid, guid);
        }

        /// <summary>
        /// Answers the login Call with LOGIN_SUCCESS (same seq) carrying the player's record, then
        /// GAMESERVER_INFO with the match server's address and the player's key.
        /// </summary>
        private void LogIn(Conn c, Msg m, string pid, string guid)
        {
            PlayerData p = State.FindByLogin(pid, guid);
            bool created = p == null;
            if (created)
                p = State.CreatePlayer(pid, guid);
            p.RollDay();
            p.LoginTime = State.Now;
            if (!p.OnlineSince.HasValue)
                p.OnlineSince = DateTime.UtcNow;
            if (string.IsNullOrEmpty(p.GameKey))
                p.GameKey = System.Guid.NewGuid().ToString("N");
            c.Player = p;
            ServerHost.Log("main: " + (created ? "new player " : "player ") + p.Uid + " logged in as " + pid + "/" + guid);

            c.Reply(m, ClientCmdsCodes.LOGIN_SUCCESS, p.ToWrap(State));
            c.Send(ClientCmdsCodes.GAMESERVER_INFO, "127.0.0.1", Host.MatchPort, p.GameKey);
            RunAfterLogin(c, p);
        }

        /// <summary>
        /// 10003 BIND_ACCOUNT: str uid, str pid, str guid → BIND_RESULT(i16 code, str guid, str
        /// pid), same seq. The player's login becomes (pid, guid) unless another player has it.
        /// </summary>
        [Op(10003)]
        private void Bind(Conn c, Msg m)
        {
            string uid = m.Str();
            string pid = m.Str();
            string guid = m.Str();
            PlayerData p = State.FindPlayer(uid);
            short code;
            if (p == null || pid.Length == 0 || guid.Length == 0)
                code = BIND_NO_PLAYER;
            else if (pid == "Alrelix" && !State.Accounts.ContainsKey(guid))
                code = BIND_NO_PLAYER;
            else if (State.FindByLogin(pid, guid) != null)
                code = BIND_TAKEN;
            else
            {
                State.Rebind(p, pid, guid);
                code = BIND_OK;
                ServerHost.Log("main: player " + uid + " bound to " + pid + "/" + guid);
            }
            c.Reply(m, ClientCmdsCodes.BIND_RESULT, code, guid, pid);
        }

        /// <summary>
        /// 10008 SETNAME: str name → UPDATE_UNAME(i16 code, str name, i64 changeTime). The client
        /// keeps the 30-day rule itself.
        /// </summary>
        [Op(10008)]
        private void SetUserName(Conn c, Msg m)
        {
            PlayerData p = c.Player;
            if (p == null)
                return;
            string name = m.Str();
            if (string.IsNullOrWhiteSpace(name))
            {
                c.Send(ClientCmdsCodes.UPDATE_UNAME, UNAME_SHORT, name, p.ChangeNameTime);
                return;
            }
            p.UserName = name;
            p.ChangeNameTime = State.Now;
            p.PendingUserNameEcho = name;
            c.Send(ClientCmdsCodes.UPDATE_UNAME, UNAME_OK, name, p.ChangeNameTime);
        }

        /// <summary>
        /// 11112 SETNICKNAME: str nick → kept, UPDATE_NICKNAME(str). The 11112 the client sends
        /// right after a rename carries the new user name (ClientCmds.UpdateUName), not a
        /// nickname: that one is not applied.
        /// </summary>
        [Op(11112)]
        private void SetNickname(Conn c, Msg m)
        {
            PlayerData p = c.Player;
            if (p == null)
                return;
            string nick = m.Str();
            string echo = p.PendingUserNameEcho;
            p.PendingUserNameEcho = null;
            if (echo != null && nick == echo)
                return;
            p.NickName = nick;
            c.Send(ClientCmdsCodes.UPDATE_NICKNAME, nick);
        }
    }
}
