// Stand-in for the game's servers: the main server's profile opcodes set from the settings screen.
using System;
using Game;

namespace Servers
{
    public sealed partial class MainServer
    {
        /// <summary>11104: i32 gender (0 other, 1 male, 2 female) → UPDATE_GENDER.</summary>
        [Op(11104)]
        private void SetGender(Conn c, Msg m)
        {
            PlayerData p = c.Player;
            int g = m.Int();
            if (p == null || g < 0 || g > 2)
                return;
            p.Gender = (short)g;
            c.Send(ClientCmdsCodes.UPDATE_GENDER, g);
        }

        /// <summary>11105: i32 constellation (0 none, 1..12) → UPDATE_CONSELLATION.</summary>
        [Op(11105)]
        private void SetConstellation(Conn c, Msg m)
        {
            PlayerData p = c.Player;
            int s = m.Int();
            if (p == null || s < 0 || s > 12)
                return;
            p.Constellation = (short)s;
            c.Send(ClientCmdsCodes.UPDATE_CONSELLATION, s);
        }
    }
}
