/*
 * Values start at UNKNOWN 0, so COUNT is 8, the number of members before it.
 */
using UnityEngine;

namespace Game
{
    public enum EState
    {
        UNKNOWN, 
        BOOT,
        OSS,
        VERSION,
        PRELOAD,
        LOGIN,
        HALL,
        GAME,
        COUNT,
    }
}
