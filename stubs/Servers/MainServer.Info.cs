// Stand-in for the game's servers: the main server's profile opcodes (reference/protocol.md 4, 5):
// a player's whole record for the Info screen, and the choice of icon.
using System;
using Game;

namespace Servers
{
    public sealed partial class MainServer
    {
        public const int ERR_NO_PLAYER = 115;

        /// <summary>11120 GETDETAILINFO: str uid → SHOW_DETAIL_INFO(PlayerWrap as the asker sees it).</summary>
        [Op(11120)]
        private void GetDetailInfo(Conn c, Msg m)
        {
            PlayerData p = State.FindPlayer(m.Str());
            if (p == null)
                c.Send(ClientCmdsCodes.PLAYER_ERROR, ERR_NO_PLAYER);
            else
                c.Send(ClientCmdsCodes.SHOW_DETAIL_INFO, p.ToWrap(State, c.Player));
        }

        /// <summary>11106 SETICON: i32 iconId, one of CreatePlayerConfig's RandIconIDs → UPDATE_ICON(i32).</summary>
        [Op(11106)]
        private void SetIcon(Conn c, Msg m)
        {
            int id = m.Int();
            if (c.Player == null || CreatePlayerConfig.Arr.Count == 0 || Array.IndexOf(CreatePlayerConfig.Arr[0].RandIconIDs, id) < 0)
                return;
            c.Player.IconId = id;
            c.Send(ClientCmdsCodes.UPDATE_ICON, id);
        }
    }
}
