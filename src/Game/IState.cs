/*
 * State contract: enter with any arguments, exit, three per-frame updates, and pause.
 */
using UnityEngine;

namespace Game
{
    public interface IState
    {
        void OnEnter(params object[] args);
        void OnExit();
        void Update();
        void FixedUpdate();
        void LateUpdate();
        void OnPause(bool p);
    }
}
