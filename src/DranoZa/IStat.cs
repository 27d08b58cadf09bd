/*
 * One-method contract that passes a StatData value to SubmitStatData.
 */
using UnityEngine;

namespace DranoZa
{
    public interface IStat
    {
        void SubmitStatData(StatData data);
    }
}
