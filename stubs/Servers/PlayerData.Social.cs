// Stand-in for the game's servers: what a player keeps of likes and gift codes.
using System;
using System.Collections.Generic;

namespace Servers
{
    public sealed partial class PlayerData
    {
        /// <summary>Players liked: uid → the day of the last like (one a day).</summary>
        public readonly Dictionary<string, DateTime> Liked = new Dictionary<string, DateTime>();
        /// <summary>GiftCodeConfig ids used.</summary>
        public readonly HashSet<int> GiftCodes = new HashSet<int>();
    }
}
