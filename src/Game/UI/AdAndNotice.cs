using Common;
using Common.Res;
using UnityEngine;
using Common.Net.Simple;
using Game.UI;
using Common.OSS;

namespace Game.UI {
}
