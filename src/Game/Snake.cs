/*
 * Holds one snake's state and draws it each frame. The constructor and CreateSnake turn server
 * data into logic points (_snakePoints), a head sprite node, a name label and a buff list. On each
 * frame Update first moves the logic points (UpdateLogicNodes), then places the sprite nodes along
 * them (DrawSnake), and then pulls eaten food toward the head (Digestion). The Length setter
 * resizes the point list to the level config's node count. The per-type buff fields are always
 * rebuilt by CalcBuffState after any change to _buffList. Destroy is either called directly or
 * reached from Update half a second after DieTime is set, and it releases every owned object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class Snake
    {
        private const int BUFF_TYPE_SPD_ADD = 1;
        private const int BUFF_TYPE_ROTATE_PERCENT = 4;
        private const int BUFF_TYPE_SPD_PERCENT = 5;
        private const int BUFF_TYPE_CHAOS = 6;

        /// <summary>
        /// Inactive template objects shared by all snakes, built once on first construction and
        /// copied through the resource pool.
        /// </summary>
        private static GameObject s_obj;
        private static GameObject s_nameObj;

        private int _snakeID;
        private GameObject _obj;
        private string _name;
        private GameObject _nameObj;
        private Vector3 _headPos;
        private Vector3 _headDir;
        private Vector3 _wantedDir;
        private bool _destroyed = false;
        private bool _protected;
        private int _length;
        private float _radius;
        private int _groupID;
        private int _skinID;
        private int _achieveID;
        private bool _spdUp;
        private LevelConfig _lvConf;
        private int _layer;
        private float _interval;
        /// <summary>
        /// Stays negative while the snake is alive; a positive value is the realtimeSinceStartup
        /// moment of death, which drives the fade-out and the delayed Destroy in Update.
        /// </summary>
        private float _dieTime = -1;
        private bool _inView = false;
        private float _buffSpdAdd;
        private bool _isChaos;

        /// <summary>
        /// Logic trail: index 0 follows the head and each later point chases the one before it;
        /// DrawSnake lays the sprite nodes along this polyline.
        /// </summary>
        private List<SnakePoint> _snakePoints = new List<SnakePoint>();
        /// <summary>
        /// Visible sprite nodes with the head always first; body nodes are appended or trimmed by
        /// DrawSnake as the trail needs.
        /// </summary>
        private LinkedList<SnakeNode> _springNodes = new LinkedList<SnakeNode>();
        private List<Buff> _buffList = new List<Buff>();
        /// <summary>
        /// Food being swallowed, animated into the head by Digestion until it reaches the head or
        /// leaves view.
        /// </summary>
        private LinkedList<Food> _foods = new LinkedList<Food>();

        private float _alpha = 1;
        private float _buffSpdPct = 1;
        private float _buffRotPct = 1;

        public Snake(int uid, string name, int layer, int achieveID, int groupID, int skinID, int length, bool protect, bool spdUp, Vector3 headPos, Vector3 headDir, Vector3 wantedDir, List<Vector3> nodes, List<KeyValuePair<int, float>> buffs)
        {
            if (!s_obj)
            {
                s_obj = new GameObject();
                s_obj.name = "EmptyObj";
                s_obj.transform.SetParent(App.Instance.GameRoot.transform);
                s_obj.SetActive(false);
            }

            if (!s_nameObj)
            {
                s_nameObj = new GameObject();
                s_nameObj.name = "EmptyNameObj";
                s_nameObj.transform.SetParent(App.Instance.GameRoot.transform);
                s_nameObj.AddComponent<TextMesh>();
                s_nameObj.SetActive(false);
            }

            _name = name;

            _obj = Common.Res.ResPool.Instantiate(s_obj);
            _obj.layer = layer;
            _obj.name = "snake" + uid;
            _obj.transform.SetParent(App.Instance.GameRoot.transform);

            // _length must be set before CalcLevelConfig, which reads it, and _radius comes from
            // that config, so GetNodeScale below depends on this order.
            _length = length;
            _lvConf = CalcLevelConfig();
            _radius = _lvConf.Radius;
            _snakeID = uid;
            _headPos = headPos;
            _headDir = headDir;
            _protected = protect;
            _spdUp = spdUp;
            _groupID = groupID;
            _skinID = skinID;
            _wantedDir = wantedDir;
            _achieveID = achieveID;

            // CalcBuffState has not run yet, so the starting speed uses the zero additive and unit
            // percent buff values.
            var srv_spd = GetSpd();
            for (int i = 0; i < nodes.Count; ++i)
            {
                var point = new SnakePoint();
                point.pos = nodes[i];
                point.spd = srv_spd;
                point.snake = this;

                // The first point faces the head direction; each later one faces the point before
                // it, toward the head.
                if (i == 0)
                {
                    point.dir = headDir;
                }
                else
                {
                    point.dir = (nodes[i - 1]-nodes[i]).normalized;
                }

                _snakePoints.Add(point);
            }

            var headNode = new SnakeNode(Obj,SnakeNodeType.Head, SkinID);
            headNode.Pos = headPos;
            headNode.Dir = headDir;
            headNode.Scale = GetNodeScale();
            // Id 0 gives the head the highest sortingOrder (SnakeNode uses -Id), so it draws over
            // the body.
            headNode.Id = 0;
            headNode.LoadRes();
            _springNodes.AddFirst(headNode);

            _nameObj = Common.Res.ResPool.Instantiate(s_nameObj);
            _nameObj.name = "name";
            var textMesh = _nameObj.GetComponent<TextMesh>();
            _nameObj.transform.SetParent(Obj.transform);
            textMesh.fontSize = 18;
            textMesh.characterSize = 0.15f;
            _nameObj.SetActive(!PlayerSetting.ShowNameClosed);
            _nameObj.transform.localPosition = HeadPos + Constant.NAME_OFFSET;

            // Label text is an optional achievement title, then the group tag in brackets, then
            // the name.
            var group = GameGroupConfig.Dic.ContainsKey(_groupID) ? GameGroupConfig.Dic[_groupID] : null;
            var str = (group != null) ? ("[" + group.Tag + "]") : string.Empty;
            var achStr = string.Empty;
            if (!PlayerSetting.ShowAchieveClosed && DesignationConfig.Dic.ContainsKey(_achieveID))
            {
                achStr = "<color=#FFFF00FF>[" + DesignationConfig.Dic[_achieveID].Des_desc + "]</color>";
            }
            textMesh.text = achStr + str + name;

            // An unknown skin id is logged and the name is drawn white, as its nodes are.
            if (!SkinConfig.Dic.ContainsKey(SkinID))
            {
                Common.Log.Logger.Error("invalid skinID, id=" + skinID);
            }
            var skinConf = SkinConfig.Dic.ContainsKey(SkinID) ? SkinConfig.Dic[SkinID] : null;
            // TextColor's first three entries are used as RGB, with full opacity.
            textMesh.color = skinConf != null ? new Color32((byte)skinConf.TextColor[0], (byte)skinConf.TextColor[1], (byte)skinConf.TextColor[2], 255) : new Color32(255, 255, 255, 255);
            textMesh.anchor = TextAnchor.MiddleCenter;

            _buffList.Clear();
            for (int i = 0; i < buffs.Count; ++i)
            {
                var buff = new Buff(this, buffs[i].Key, buffs[i].Value);
                _buffList.Add(buff);
            }

            // Derives the speed, turn and chaos state from the buffs just added.
            CalcBuffState();
        }

        public int SnakeID
        {
            get
            {
                return _snakeID;
            }
        }
        public float DieTime
        {
            get
            {
                return _dieTime;
            }
            set
            {
                _dieTime = value;
            }
        }
        public Vector3 HeadPos
        {
            set
            {
                _headPos = value;
            }
            get
            {
                return _headPos;
            }
        }
        public Vector3 HeadDir
        {
            set
            {
                _headDir = value;
            }
            get
            {
                return _headDir;
            }
        }
        public Vector3 WantedDir
        {
            set
            {
                _wantedDir = value;
            }
            get { return _wantedDir; }
        }

        public bool SpdUp
        {
            get { return _spdUp; }
            set { _spdUp = value; }
        }

        public bool Protected
        {
            get { return _protected; }
            set { _protected = value; }
        }
        public bool IsDestroyed
        {
            get
            {
                return _destroyed;
            }
        }
        public LevelConfig LvConf
        {
            get
            {
                return _lvConf;
            }
        }
        public int GroupID
        {
            get { return _groupID; }
        }
        public bool InView
        {
            get { return _inView; }
        }
        /// <summary>
        /// A group that has a config entry overrides the snake's own skin, so every member of a
        /// group shares one skin.
        /// </summary>
        public int SkinID
        {
            get
            {
                var group = GameGroupConfig.Dic.ContainsKey(_groupID) ? GameGroupConfig.Dic[_groupID] : null;
                if (group != null)
                {
                    return group.SkinID;
                }
                return _skinID;
            }
        }
        public List<Buff> BuffList
        {
            get
            {
                return _buffList;
            }
        }
        public bool IsChaos
        {
            get
            {
                return _isChaos;
            }
        }
        public int Layer
        {
            get
            {
                return _layer;
            }
            set
            {
                _layer = value;
                if (Obj)
                {
                    Obj.layer = Layer;
                }
            }
        }
        public SnakeNode HeadNode
        {
            get
            {
                if (_springNodes.First != null)
                {
                    return _springNodes.First.Value;
                }
                return null;
            }
        }
        public List<SnakePoint> SnakePoints
        {
            get { return _snakePoints; }
        }
        public string Name
        {
            // Replaces the label text with the bare name only, without the achievement and group
            // prefixes the constructor builds.
            set
            {
                _name = value;
                if (_nameObj)
                {

                    TextMesh textMesh = _nameObj.GetComponent<TextMesh>();
                    textMesh.text = _name;
                }
            }
            get
            {
                return _name;
            }
        }
        public float Radius
        {
            set
            {
                _radius = value;
            }
            get
            {
                return _radius;
            }
        }
        /// <summary>
        /// Setting the length changes the level, so radius and the number of logic points follow
        /// it; the UI counter updates only for the player's own snake.
        /// </summary>
        public int Length
        {
            set
            {
                _length = value;
                _lvConf = CalcLevelConfig();
                Radius = _lvConf.Radius;

                {
                    //节点数量发生变化要处理下
                    var targetCnt = _lvConf.Node;
                    var snakePointCnt = _snakePoints.Count;
                    // For example, going from 10 points to a config of 12 adds two points at the
                    // tail; going to 8 removes points 8 and 9.
                    if (targetCnt != snakePointCnt)
                    {
                        var dif = targetCnt - snakePointCnt;
                        if (dif > 0)
                        {
                            // New points start stacked on the tail point and join its grid, so
                            // they unfold from the tail as the body moves.
                            var lastSnakePoint = _snakePoints[snakePointCnt - 1];
                            for (int i = 0; i < dif; ++i)
                            {
                                var sp = new SnakePoint();
                                sp.pos = lastSnakePoint.pos;
                                sp.snake = this;
                                if (lastSnakePoint.grid != null)
                                {
                                    lastSnakePoint.grid.AddSnakePoint(sp);
                                }
                                _snakePoints.Add(sp);
                            }
                        }
                        else
                        {
                            for (int i = targetCnt; i < targetCnt - dif; ++i)
                            {
                                // Points are unregistered from their grid before removal so the
                                // grid keeps no reference to them.
                                if (_snakePoints[i].grid != null)
                                {
                                    _snakePoints[i].grid.RemoveSnakePoint(_snakePoints[i]);
                                }
                            }
                            _snakePoints.RemoveRange(targetCnt, -dif);
                        }
                    }
                }

                if (this == App.Game.SelfSnake)
                {
                    var gameUI = App.UI.GetUI("Game") as UIGame;
                    gameUI.UpdateSelfLength(_length);
                }
            }
            get
            {
                return _length;
            }
        }
        public GameObject Obj
        {
            get
            {
                return _obj;
            }
        }

        /// <summary>
        /// An existing buff with the same id only gets its time refreshed, so each id appears at
        /// most once when added through here.
        /// </summary>
        public void AddBuff(int id, float time)
        {
            Buff buff = null;
            for (int i = 0; i < _buffList.Count; ++i)
            {
                if (_buffList[i].ID == id)
                {
                    buff = _buffList[i];
                    buff.Time = time;
                    break;
                }
            }
            if (buff == null)
            {
                buff = new Buff(this, id, time);
                _buffList.Add(buff);
            }

            // The buff sound plays only for the player's own snake.
            if (this == App.Game.SelfSnake && !string.IsNullOrEmpty(buff.Conf.Sound))
            {
                App.Audio.PlaySe(buff.Conf.Sound, Constant.AUDIO_BUNDLE_NORMAL);
            }

            CalcBuffState();
        }
        /// <summary>
        /// Destroys and removes the first buff with this id; an unknown id leaves the list
        /// unchanged but the state is still recalculated.
        /// </summary>
        public void RemoveBuff(int id)
        {
            var rmIdx = -1;
            for (int i = 0; i < _buffList.Count; ++i)
            {
                if (_buffList[i].ID == id)
                {
                    rmIdx = i;
                    break;
                }
            }
            if (rmIdx >= 0)
            {
                _buffList[rmIdx].Destroy();
                _buffList.RemoveAt(rmIdx);
            }

            CalcBuffState();
        }
        /// <summary>
        /// Values are reset and then rebuilt from scratch, so a removed buff stops acting at once.
        /// When two buffs share a type, the later one in the list overwrites the earlier; they are
        /// not summed or multiplied.
        /// </summary>
        private void CalcBuffState()
        {
            _buffSpdAdd = 0f;
            _buffSpdPct = 1;
            _buffRotPct = 1;
            _isChaos = false;
            for (int i = 0; i < _buffList.Count; ++i)
            {
                if (_buffList[i].Conf.BuffType == BUFF_TYPE_SPD_ADD)
                {
                    _buffSpdAdd = _buffList[i].Conf.BuffParams[0];
                }
                if (_buffList[i].Conf.BuffType == BUFF_TYPE_SPD_PERCENT)
                {
                    _buffSpdPct = _buffList[i].Conf.BuffParams[0];
                }
                if (_buffList[i].Conf.BuffType == BUFF_TYPE_ROTATE_PERCENT)
                {
                    _buffRotPct = _buffList[i].Conf.BuffParams[0];
                }
                if (_buffList[i].Conf.BuffType == BUFF_TYPE_CHAOS)
                {
                    _isChaos = true;
                }
            }
        }

        /// <summary>
        /// Walks LevelConfig.Arr, which must be sorted by Length, and keeps the last entry whose
        /// Length does not exceed _length. With thresholds 0, 10 and 30, a length of 15 yields the
        /// entry at 10. A length below the first threshold still gets the first entry.
        /// </summary>
        public LevelConfig CalcLevelConfig()
        {
            var last = LevelConfig.Arr[0];
            for (int i = 0; i < LevelConfig.Arr.Count; ++i)
            {
                if (_length >= LevelConfig.Arr[i].Length)
                {
                    last = LevelConfig.Arr[i];
                }
                else
                {
                    break;
                }
            }

            return last;
        }

        private Vector3 GetNodeScale()
        {
            // Scale is derived from the diameter in pixels, so nodes grow with the level radius.
            var scale = GameTools.Pixels2Scale(_radius * 2);
            return new Vector3(scale, scale, scale);
        }

        /// <summary>
        /// Haste replaces the normal speed together with the additive buff and the level bonus. The
        /// percent buff and the pixel-to-unit factor apply in both cases. Without a current map
        /// config, the first map entry is used.
        /// </summary>
        private float GetSpd()
        {
            var mapConf = App.Game.MapConf;
            if (mapConf == null)
            {
                mapConf = GameMapConfig.Arr[0];
            }
            return (SpdUp ? mapConf.HasteSpeed : (mapConf.NormalSpeed + _buffSpdAdd + LvConf.SpdEx)) * Constant.PIXELS2UNIT * _buffSpdPct;
        }

        /// <summary>
        /// Drives a preview wiggle instead of real movement. Each point keeps its x, and z is
        /// forced to 0. The head's y follows a triangle wave, and each later point eases 30% toward
        /// the y its predecessor had before this update, so the wave travels down the body. It
        /// needs at least two points for the head direction.
        /// </summary>
        public void SkinUpdate()
        {
            if (_destroyed)
            {
                return;
            }

            {
                // The fractional second minus 0.5, made absolute, gives a triangle wave in 0..0.5
                // with a one-second period; minus 0.25 centres it on zero.
                var time = Time.realtimeSinceStartup - Mathf.Floor(Time.realtimeSinceStartup);
                time -= 0.5f;
                if(time < 0)
                {
                    time = -time;
                }


                float lastDestY = 0;
                for (int i = 0; i < _snakePoints.Count; ++i)
                {
                    if (i == 0)
                    {
                        lastDestY = _snakePoints[i].pos.y;
                        _snakePoints[i].pos = new Vector3(_snakePoints[i].pos.x, time - 0.25f, 0);
                    }
                    else
                    {
                        var tmp = lastDestY;
                        lastDestY = _snakePoints[i].pos.y;
                        _snakePoints[i].pos = new Vector3(_snakePoints[i].pos.x, Mathf.Lerp(_snakePoints[i].pos.y, tmp, 0.3f), 0);
                    }
                }

                HeadDir = (_snakePoints[0].pos - _snakePoints[1].pos).normalized;

                _interval += Time.deltaTime;

                DrawSnake(true);
            }
        }

        /// <summary>
        /// The order matters: points are moved first, then sprites are placed on them, then food is
        /// moved to the new head position.
        /// </summary>
        public void Update()
        {
            if (_destroyed)
            {
                return;
            }

            _inView = UpdateLogicNodes();
            DrawSnake(_inView);
            Digestion();

            if (_nameObj)
            {
                _nameObj.transform.localPosition = HeadNode.Pos + Constant.NAME_OFFSET;

                // Spreads the buff icons evenly around the head. With 3 buffs, last is 1, giving x
                // offsets of about -0.67, 0 and 0.67.
                float last = (_buffList.Count - 1) / 2f;
                for (int i = 0; i < _buffList.Count; ++i)
                {
                    _buffList[i].Pos = HeadNode.Pos + Constant.BUFF_OFFSET + new Vector3(((i - last) / 1.5f), 0, 0);
                    _buffList[i].Update();
                }
            }

            // Half a second after death, which is when DrawSnake's fade reaches zero alpha, the
            // snake tears itself down.
            if (DieTime > 0 && Time.realtimeSinceStartup - DieTime > 0.5f)
            {
                Destroy();
            }
        }

        /// <summary>
        /// Returns whether any logic point is in view. A dead snake stops moving and only performs
        /// that check.
        /// </summary>
        private bool UpdateLogicNodes()
        {
            if (DieTime < 0)
            {
                {
                    var inView = false;
                    var spd = GetSpd();
                    // Target spacing between consecutive logic points is one radius converted to
                    // units.
                    var secPerNode = (Radius * 1.0f * Constant.PIXELS2UNIT);

                    HeadPos += HeadDir * Time.smoothDeltaTime * spd;

                    {
                        // Turns at most MaxAngle per second, scaled by the rotate buff. A gap
                        // larger than one step is closed by a step in the matching direction, and
                        // a gap within one step of 0 or 360 snaps to WantedDir. For example,
                        // MaxAngle 180, dt 0.02 and no buff give a 3.6 degree step: a gap of 90
                        // rotates by +3.6, while a gap of 2 or 358 snaps.
                        var cross = GameTools.Angle360(HeadDir, WantedDir);
                        var angle = _lvConf.MaxAngle * Time.smoothDeltaTime * _buffRotPct;
                        if (cross > angle && cross <= 180)
                        {
                            HeadDir = Quaternion.AngleAxis(angle, Vector3.forward) * HeadDir;
                        }
                        else if (cross < 360 - angle && cross > 180)
                        {
                            HeadDir = Quaternion.AngleAxis(-angle, Vector3.forward) * HeadDir;
                        }
                        else
                        {
                            HeadDir = WantedDir;
                        }
                    }

                    for (int i = 0; i < _snakePoints.Count; ++i)
                    {
                        var deltaDis = _snakePoints[i].spd * Time.smoothDeltaTime;
                        // lastDis is last frame's distance to the predecessor; capping by it keeps
                        // a point from overshooting the one it chases.
                        if (_snakePoints[i].lastDis > 0)
                        {
                            deltaDis = Mathf.Min(_snakePoints[i].lastDis, deltaDis);
                        }

                        _snakePoints[i].pos += _snakePoints[i].dir * deltaDis;

                        // Points are updated in order, so each point chases a predecessor already
                        // moved this frame. The first point eases 20% toward the logical head
                        // rather than jumping onto it.
                        if (i == 0)
                        {
                            _snakePoints[i].pos = Vector3.Lerp(_snakePoints[i].pos, HeadPos, 0.2f);
                            _snakePoints[i].dir = HeadDir;
                            _snakePoints[i].spd = spd;
                        }
                        else
                        {
                            var dir = (_snakePoints[i - 1].pos - _snakePoints[i].pos).normalized;
                            var dis = (_snakePoints[i - 1].pos - _snakePoints[i].pos).magnitude;
                            _snakePoints[i].dir = dir;
                            _snakePoints[i].lastDis = dis;
                            // A point farther behind than the spacing runs at full speed and is
                            // pulled halfway to the spot exactly one spacing behind its
                            // predecessor. A closer point slows in proportion: at half the
                            // spacing, it moves at half speed.
                            if (dis > secPerNode)
                            {
                                _snakePoints[i].spd = spd;
                                var pos = _snakePoints[i - 1].pos - secPerNode * dir;
                                _snakePoints[i].pos = Vector3.Lerp(_snakePoints[i].pos, pos, 0.5f);
                            }
                            else
                            {
                                _snakePoints[i].spd = spd * dis / secPerNode;
                            }
                        }

                        // Checking stops after the first visible point.
                        if (!inView)
                        {
                            inView = App.Game.IsInView(_snakePoints[i].pos);
                        }
                    }                    

                    return inView;
                }
            }
            else
            {
                for (int i = 0; i < _snakePoints.Count; ++i)
                {
                    if (App.Game.IsInView(_snakePoints[i].pos))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Places the head sprite on the first logic point and, when visible, walks the trail and
        /// lays body nodes at fixed spacing, reusing existing nodes and creating more as needed.
        /// When not in view, node stays at the head, so the cleanup at the end removes every body
        /// node.
        /// </summary>
        private void DrawSnake(bool inView)
        {
            var node = _springNodes.First;
            node.Value.Pos = _snakePoints[0].pos;
            // 绘制
            if (inView)
            {
                if (DieTime > 0)
                {
                    // The fade runs at double speed: alpha is 0.5 a quarter second after death and
                    // 0 at half a second.
                    float time = (Time.realtimeSinceStartup - DieTime) * 2;
                    _alpha = Mathf.Max(0, 1 - time);
                }
                else if (Protected)
                {
                    // The protection blink uses the same 0..0.5 triangle wave, mapped to an alpha
                    // of 0.2..1.0; at a fractional second of .25, alpha is 0.6.
                    float time = Time.realtimeSinceStartup - Mathf.Floor(Time.realtimeSinceStartup);
                    time -= 0.5f;
                    if (time < 0)
                    {
                        time = -time;
                    }
                    _alpha = (time) * 1.6f + 0.2f;
                }
                else
                {
                    _alpha = 1;
                }

                var scale = GetNodeScale();
                // Sprites are spaced at 0.8 radius, tighter than the 1.0 radius logic spacing, so
                // the ratio used in the Lerp below is always 0.8.
                var secPerNode = (Radius * 0.8f * Constant.PIXELS2UNIT);
                var secPerNodeFix = (Radius * 1.0f * Constant.PIXELS2UNIT);
                node.Value.Scale = scale;

                if (this == App.Game.SelfSnake)
                {
                    var joystack = App.UI.GetUI("Joystack") as UIJoystack;
                    if (joystack.Direction != Vector3.zero)
                    {
                        // For the player's own snake, the head sprite turns 20% toward the
                        // joystick right away, ahead of the logical turn.
                        node.Value.Dir = Vector3.Slerp(HeadDir, joystack.Direction, 0.2f);
                    }
                    else
                    {
                        node.Value.Dir = HeadDir;
                    }
                }
                else
                {
                    node.Value.Dir = HeadDir;
                }

                node.Value.SpdUp = SpdUp;
                node.Value.Update();
                if (node.Value.Obj)
                {
                    SpriteRenderer sr = node.Value.Obj.GetComponent<SpriteRenderer>();
                    sr.color = new Color(1, 1, 1, _alpha);
                }

                var nodeId = 1;
                for (int i = 1; i < _snakePoints.Count; ++i)
                {
                    var pos = _snakePoints[i].pos;
                    var offset = (pos - node.Value.Pos).magnitude;
                    // A point still within one spacing of the last placed node adds nothing; its
                    // distance carries over to the next point.
                    if (offset < secPerNode)
                    {
                        continue;
                    }
                    // For example, an offset of 1.0 with a spacing of 0.4 places 2 nodes, each
                    // bent 80% from the previous node's direction toward this point.
                    var needNodeCnt = (int)Mathf.Floor(offset / secPerNode);
                    var lastDir = -node.Value.Dir;
                    var lastPos = node.Value.Pos;
                    for (int j = 0; j < needNodeCnt; ++j)
                    {
                        // Caps the sprite count at twice the number of logic points.
                        if (nodeId > _snakePoints.Count * 2)
                        {
                            break;
                        }
                        var nodeDir = Vector3.Lerp(lastDir, (pos - lastPos).normalized, (secPerNode / secPerNodeFix));
                        var needCreate = false;
                        if (node.Next == null)
                        {
                            var leafNode = new SnakeNode( Obj,SnakeNodeType.Body, SkinID);
                            _springNodes.AddLast(leafNode);
                            needCreate = true;
                        }
                        node = node.Next;
                        // A body node faces back toward the head, and lastDir is restored from it,
                        // so the chain keeps running tailward.
                        node.Value.Dir = -nodeDir;
                        node.Value.Scale = scale;
                        node.Value.Pos = lastPos + secPerNode * nodeDir;
                        node.Value.Id = nodeId;
                        node.Value.SpdUp = SpdUp;
                        // Only newly appended nodes load their prefab; reused nodes keep their
                        // loaded object.
                        if (needCreate)
                        {
                            node.Value.LoadRes();
                        }
                        node.Value.Update();
                        if (node.Value.Obj)
                        {
                            SpriteRenderer sr = node.Value.Obj.GetComponent<SpriteRenderer>();
                            sr.color = new Color(1, 1, 1, _alpha);
                        }

                        nodeId += 1;
                        lastDir = -node.Value.Dir;
                        lastPos = node.Value.Pos;
                    }
                }
            }

            {
                //多余的node删掉
                node = node.Next;
                while (node != null)
                {
                    var tmp = node.Next;
                    node.Value.Destroy();
                    _springNodes.Remove(node);
                    node = tmp;
                }
            }

        }

        /// <summary>
        /// Builds a snake from a server record: positions are scaled from pixels to units,
        /// directions are normalized, the layer starts at 0, and BuffIDs and BuffTimes are paired
        /// by index.
        /// </summary>
        public static Snake CreateSnake(SnakeWrap snakeWrap)
        {
            List<Vector3> nodes = new List<Vector3>();
            for (int i = 0; i < snakeWrap.NodesPos.Length; ++i)
            {
                nodes.Add(CmdUtils.ParseVector2Wrap(snakeWrap.NodesPos[i]) * Constant.PIXELS2UNIT);
            }
            List<KeyValuePair<int, float>> buffs = new List<KeyValuePair<int, float>>();
            for (int i = 0; i < snakeWrap.BuffIDs.Length; ++i)
            {
                var tmp = new KeyValuePair<int, float>(snakeWrap.BuffIDs[i], snakeWrap.BuffTimes[i]);
                buffs.Add(tmp);
            }
            Snake snake = new Snake(snakeWrap.SnakeID, snakeWrap.Name, 0, snakeWrap.AchieveID, snakeWrap.GroupID, snakeWrap.SkinID, snakeWrap.Len, snakeWrap.Protect, snakeWrap.SpdUp,
                CmdUtils.ParseVector2Wrap(snakeWrap.Pos) * Constant.PIXELS2UNIT, CmdUtils.ParseVector2Wrap(snakeWrap.Dir).normalized, CmdUtils.ParseVector2Wrap(snakeWrap.WantedDir).normalized, nodes, buffs);
            return snake;
        }


        /// <summary>
        /// Food eaten after destruction is dropped at once instead of being queued.
        /// </summary>
        public void Eat(Food food)
        {
            if (!_destroyed)
            {
                _foods.AddLast(food);
            }
            else
            {
                food.Destroy();
            }
        }

        /// <summary>
        /// Each call moves the food 20% closer to the head and shrinks it 20%. It is destroyed once
        /// it is within one radius of the head or out of view, and once the snake is destroyed, all
        /// of it goes. Next is saved before removal so that the walk survives unlinking.
        /// </summary>
        public void Digestion()
        {
            var pair = _foods.First;
            while (pair != null)
            {
                var tmp = pair.Next;
                var food = pair.Value;
                if (!_destroyed)
                {
                    var dis = Vector3.Distance(food.Pos, HeadPos);
                    if (dis <= _radius * Constant.PIXELS2UNIT || !food.InView)
                    {
                        food.Destroy();
                        _foods.Remove(pair);
                    }
                    else
                    {
                        food.Scale = Vector3.Lerp(food.Scale, Vector3.zero, 0.2f);
                        food.Pos = Vector3.Lerp(food.Pos, HeadPos, 0.2f);
                    }
                }
                else
                {
                    food.Destroy();
                    _foods.Remove(pair);
                }

                pair = tmp;
            }
        }

        public void Destroy()
        {
            // The flag is set before Digestion so that it discards all queued food, and it also
            // makes Update and SkinUpdate return early from now on.
            _destroyed = true;

            Digestion();

            // Nodes and the name label are released only while the root object exists, so a second
            // call finds _obj null and releases nothing more.
            if (_obj)
            {
                var node = _springNodes.First;
                while (node != null)
                {
                    var tmp = node.Next;
                    node.Value.Destroy();
                    _springNodes.Remove(node);
                    node = tmp;
                }

                if (_nameObj)
                {
                    GameObject.DestroyObject(_nameObj);
                    _nameObj = null;
                }

                GameObject.DestroyObject(_obj);
                _obj = null;
            }
        }
    }
}
