/*
 * Holds the game server address, port and key, and opens the game connection to join a match or a
 * room. Both entry methods need the main App.RPC link; without it they tear that link down and
 * return.
 */
using Common.Log;

namespace Game
{
    public class GameServerInfo
    {
        public string addr;
        public int port;
        public string key;


        /// <summary>
        /// Shows the connecting indicator and drops any old game connection before dialing. On
        /// connect it logs in with the player id and key, then asks to enter, with ENTERGAME
        /// following the login on the same connection. If the second callback runs instead, the
        /// entry request goes over the main link.
        /// </summary>
        public void EnterGame(short mode, short subMode)
        {
            if (!App.RPC.IsConnected)
            {
                if (App.State.Current == EState.HALL)
                {
                    HallState hallState = App.State.GetState(EState.HALL) as HallState;
                    // In the hall, the hall state's ForceDisconnect is used; elsewhere the link is
                    // disconnected directly.
                    hallState.ForceDisconnect();
                }
                else
                    App.RPC.Disconnect(false);

                return;
            }

            App.Instance.Connecting.SetActive(true);
            App.GameRPC.Disconnect(true);
            App.GameRPC.TryConnectCall(addr, port, () =>
            {
                Logger.Log("Connect GameServer Success");
                App.GameRPC.Send(ServerGSCmdsCodes.CLIENT_LOGIN_GS, App.Game.Player.UID, key);
                App.GameRPC.Send(ServerGSCmdsCodes.ENTERGAME, mode, subMode, App.Game.Player.NickName, App.Game.Player.SkinId);


                App.Instance.Connecting.SetActive(false);
            }, () =>
            {
                Logger.Log("GameServer Disconnect");
                App.RPC.Send(ServerGSCmdsCodes.ENTERGAME, mode, subMode, App.Game.Player.NickName, App.Game.Player.SkinId);
                App.Instance.Connecting.SetActive(false);
            });
        }

        /// <summary>
        /// Same sequence as EnterGame, joining a room by id instead of by mode.
        /// </summary>
        public void EnterRoom(int roomID)
        {
            if (!App.RPC.IsConnected)
            {
                if (App.State.Current == EState.HALL)
                {
                    HallState hallState = App.State.GetState(EState.HALL) as HallState;
                    hallState.ForceDisconnect();
                }
                else
                    App.RPC.Disconnect(false);
                
                return;
            }

            App.Instance.Connecting.SetActive(true);
            App.GameRPC.Disconnect(true);
            App.GameRPC.TryConnectCall(addr, port, () =>
            {
                Logger.Log("Connect GameServer Success");
                App.GameRPC.Send(ServerGSCmdsCodes.CLIENT_LOGIN_GS, App.Game.Player.UID, key);
                App.GameRPC.Send(ServerGSCmdsCodes.ENTERGAME_BYID, roomID);

                App.Instance.Connecting.SetActive(false);
            }, () =>
            {
                Logger.Log("GameServer Disconnect");
                App.RPC.Send(ServerGSCmdsCodes.ENTERGAME_BYID, roomID);
                App.Instance.Connecting.SetActive(false);
            });
        }
    }
}
