/*
 * Holds one integer identifier constant for shared use.
 */
using UnityEngine;

namespace Game
{
    public class ShareIDs
    {
        /// <summary>
        /// As a const, its value is compiled into referencing code.
        /// </summary>
        public const int MATCH_SHARE = 1;
    }
}
