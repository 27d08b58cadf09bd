/*
 * Three upgrade levels with explicit values: none 0, optional 1, forced 2.
 */
using UnityEngine;

namespace Common.OSS
{
    public enum UpgradeFlag
    {
        NO_UPGRADE = 0,   //不需要升级
        OPTION_UPGRADE,   //可选升级
        FORCE_UPGRADE,    //强制升级
    }
}
