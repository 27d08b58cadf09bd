/*
 * Head is 1 and Body is 2, so the default value 0 matches no member.
 */
using UnityEngine;

namespace Game{
    //蛇头/身体
    public enum SnakeNodeType : int
    {
        Head = 1,
        Body = 2,
    }
}
