// Stand-in for the game's servers: a few other players, so that rank lists, social lists, search,
// shake, radar and constellation have someone to find. They are offline and never log in.
using Game;

namespace Servers
{
    public sealed partial class State
    {
        public State()
        {
            string[] names = { "Viper", "Mamba", "Cobra", "Python", "Adder" };
            for (int i = 0; i < names.Length; i++)
            {
                PlayerData p = CreatePlayer("Robot", names[i]);
                p.NickName = names[i];
                p.Grade = 1 + i % 4;
                p.TotalScore = 150 * (i + 1);
                p.MaxLength = 40 + 35 * i;
                p.MaxMatchKill = 2 * i;
                p.MaxConKill = i;
                p.Gender = (short)(i % 3);
                p.Constellation = (short)(1 + i * 2);
            }
        }
    }
}
