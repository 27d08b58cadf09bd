/*
 * Converts between Unity Vector3 and the short-based Vector2Wrap, either directly or scaled by
 * 10^4, always dropping z.
 */
using System;

using UnityEngine;

namespace Game
{
    public class CmdUtils
    {
        public static Vector3 ParseVector2Wrap(Vector2Wrap wrap)
        {
            return new Vector3(wrap.X, wrap.Y, 0f);
        }

        public static Vector2Wrap GetVector2Wrap(Vector3 v)
        {
            // The casts truncate toward zero, so 2.9 becomes 2.
            return new Vector2Wrap() { X = (short)v.x, Y = (short)v.y };
        }

        public static Vector3 ParseVector2Wrap1E4(Vector2Wrap wrap)
        {
            return new Vector3((float)(wrap.X * 0.0001), (float)(wrap.Y * 0.0001), 0f);
        }

        public static Vector2Wrap GetVector2Wrap1E4(Vector3 v)
        {
            // For example, 0.12345 scales to 1234.5 and truncates to 1234. Inputs must stay within
            // about ±3.2767 to fit in a short.
            return new Vector2Wrap() { X = (short)(v.x * Math.Pow(10, 4)), Y = (short)(v.y * Math.Pow(10, 4)) };
        }
    }
}
