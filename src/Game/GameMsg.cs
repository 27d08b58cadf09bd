using UnityEngine;
using Common;
using Common.Net.Simple;
using Game;

namespace Game
{
}
