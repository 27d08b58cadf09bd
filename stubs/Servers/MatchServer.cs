// Stand-in for the game's servers: the in-match game server (the client's App.GameRPC), framework
// part. As on the main server, handlers are [Op(opcode)] methods void X(Conn c, Msg m) in partial
// files by area; [Tick] methods void X(float seconds) run about ten times a second and [Closed]
// methods void X(Conn c) when a connection closes (the client never says it leaves a match: it
// closes the socket). The client's first message on a new connection is 11009.
using Game;

namespace Servers
{
    public sealed partial class MatchServer : TcpServer
    {
        public const int LOGIN_GS_OK = 0;
        public const int LOGIN_GS_BAD_KEY = 1;

        public MatchServer(ServerHost host) : base(host, "match") { }

        /// <summary>
        /// 11009 CLIENT_LOGIN_GS: str uid, str key (from GAMESERVER_INFO) → LOGIN_GS_RESULT(i32 0)
        /// and c.Player set, or a non-zero code when the key is not the player's.
        /// </summary>
        [Op(11009)]
        private void LoginGameServer(Conn c, Msg m)
        {
            string uid = m.Str();
            string key = m.Str();
            PlayerData p = State.FindPlayer(uid);
            if (p == null || string.IsNullOrEmpty(p.GameKey) || p.GameKey != key)
            {
                c.Send(ClientCmdsCodes.LOGIN_GS_RESULT, LOGIN_GS_BAD_KEY);
                return;
            }
            c.Player = p;
            c.Send(ClientCmdsCodes.LOGIN_GS_RESULT, LOGIN_GS_OK);
        }
    }
}
