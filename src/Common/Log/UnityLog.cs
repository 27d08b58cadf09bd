/*
 * Passes each message, already prefixed by Logger, to Unity's Debug log at the matching severity.
 */
using UnityEngine;

namespace Common.Log
{
    class UnityLog : ILog
    {
        public void Log(string msg)
        {
            Debug.Log(msg);
        }

        public void Warn(string msg)
        {
            Debug.LogWarning(msg);
        }

        public void Error(string msg)
        {
            Debug.LogError(msg);
        }
    }
}
