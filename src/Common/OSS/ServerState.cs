using UnityEngine;

namespace Common.OSS
{
    /// <summary>
    /// Numbering starts at 1 and runs to REVIEW = 8, so 0 is not a named state.
    /// </summary>
    public enum ServerState 
    {
      	GOOD = 1,  //良好
        CROWD,    //爆满
        FULL,     //满人
        CLOSED,   //关闭
        NEW,      //新服
        RECOMMAND,
        MAINTAIN,
        REVIEW,
    }
}
