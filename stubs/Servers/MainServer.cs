// Stand-in for the game's servers: the main game server (the client's App.RPC), framework part.
// Handlers live in partial files by area (MainServer.Login.cs, ...); each is an instance method
// marked [Op(opcode)] with the signature void X(Conn c, Msg m), found by reflection. Replies go
// out with c.Reply(m, opcode, args...) (same seq id; only for the Calls 10001-10003) or
// c.Send(opcode, args...) (seq 0), the arguments typed exactly as ClientCmdsInvoker reads them
// ((short)x for an i16). c.Player is the logged-in player.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Servers
{
    /// <summary>
    /// Marks <c>void X(Conn c, PlayerData p)</c> on the main server, called right after a login
    /// has been answered (LOGIN_SUCCESS and GAMESERVER_INFO sent), e.g. to push MATCH_NOTEND.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class AfterLoginAttribute : Attribute { }

    public sealed partial class MainServer : TcpServer
    {
        private readonly List<Action<Conn, PlayerData>> _afterLogin = new List<Action<Conn, PlayerData>>();

        public MainServer(ServerHost host) : base(host, "main")
        {
            foreach (MethodInfo mi in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (mi.GetCustomAttribute<AfterLoginAttribute>() != null)
                    _afterLogin.Add((Action<Conn, PlayerData>)mi.CreateDelegate(typeof(Action<Conn, PlayerData>), this));
            }
        }

        /// <summary>Sends a push to the player's main connection, if the player is online.</summary>
        public void Push(PlayerData p, short opcode, params object[] args)
        {
            Conn c = p == null ? null : FindConn(p.Uid);
            if (c != null)
                c.Send(opcode, args);
        }

        private void RunAfterLogin(Conn c, PlayerData p)
        {
            foreach (Action<Conn, PlayerData> a in _afterLogin)
            {
                try { a(c, p); }
                catch (Exception e) { ServerHost.Log("main: after-login handler failed: " + e); }
            }
        }

        /// <summary>When the player's last main connection closes, the session's time is kept.</summary>
        [Closed]
        private void EndSession(Conn c)
        {
            PlayerData p = c.Player;
            if (p == null || !p.OnlineSince.HasValue || FindConn(p.Uid) != null)
                return;
            int seconds = p.SessionSeconds;
            p.RollDay();
            p.OnlineTime += seconds;
            p.DailyOnlineTime += seconds;
            p.OnlineSince = null;
        }
    }
}
