using Common;
using Common.Res;
using UnityEngine;
using Common.Net.Simple;
using Game.UI;
using Common.OSS;
using BadNameFilter;

namespace Game.UI {
}
