/*
 * String codes that name ad networks, matched against entries of the AdsMgr list.
 */
using UnityEngine;

namespace Game
{
    public class AdsDef
    {
        public const string Unknown = "0";
        public const string UnityAds = "1";
        public const string VungleAds = "2";
        public const string ChanceAds = "3";

    }
}
