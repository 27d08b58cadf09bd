// Stand-in for the game's servers: the matches under way (rooms), played by the match server
// (MatchServer.Match.cs) and read by the main server (items, joining a player's room, MATCH_NOTEND).
using System.Collections.Generic;
using System.Numerics;
using Game;

namespace Servers
{
    /// <summary>
    /// A snake in a match: a player's, or a robot's played as one of the seeded other players.
    /// Positions are map units (the wire's ×100 world units), the origin the map's centre.
    /// </summary>
    public sealed class MatchSnake
    {
        public short Id;
        public PlayerData Player;
        public bool Robot;
        /// <summary>The player's link to the match; null while the player is away.</summary>
        public Conn Conn;
        public string Name;
        public short Skin, Group;
        public Vector2 Pos, Dir;
        /// <summary>Head first, about LevelConfig.Node × Radius long.</summary>
        public readonly List<Vector2> Body = new List<Vector2>();
        public bool SpdUp, Dead;
        public int Len, MaxLen, Kill, Death;
        /// <summary>Seconds of spawn protection left; seconds of this life; seconds dead.</summary>
        public float Protect, Lived, DeadFor;
        /// <summary>Carried items left to use in this match: id → count.</summary>
        public readonly Dictionary<int, int> Items = new Dictionary<int, int>();
    }

    public sealed class Match
    {
        public int Room;
        public GameMapConfig Map;
        /// <summary>Seconds to the end (timed modes); seconds since the start.</summary>
        public float Left, Clock;
        public bool Ended;
        public short NextSnake = 1;
        public int NextFood = 1;
        public readonly List<MatchSnake> Snakes = new List<MatchSnake>();
        public readonly List<FoodWrap> Foods = new List<FoodWrap>();
    }

    public sealed partial class State
    {
        public readonly List<Match> Matches = new List<Match>();
        public int NextRoom = 1;

        /// <summary>The unfinished match the player plays in (linked or away), or null.</summary>
        public Match MatchOf(PlayerData p)
        {
            return Matches.Find(m => !m.Ended && m.Snakes.Exists(s => s.Player == p && !s.Robot));
        }

        public static MatchSnake SnakeOf(Match m, PlayerData p)
        {
            return m == null ? null : m.Snakes.Find(s => s.Player == p && !s.Robot);
        }
    }
}
