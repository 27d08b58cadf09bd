/*
 * Runs the rules of a local snake match. The map is split into square cells, and each cell indexes
 * the snake body points and food IDs inside it, so collision checks only look at the head's cell
 * and its eight neighbours. CreateScene builds the grid, and Init must run once the game is ready.
 * Each Update handles collisions, which re-bucket points, kill snakes and eat food. It then
 * updates per-snake stats, protection, speed-up food drops and the 3-second ranking, and finally
 * ticks the food and AI managers. AddSnake and RemoveSnake keep the per-snake records in
 * _snakeInfoDic and the cell indexes in step with App.Game.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
    public class LocalScene
    {
        // 玩家信息
        private class SnakeInfo
        {
            public string name;
            public int skinID;
            public int iconID;
            /// <summary>
            /// Adds up Time.deltaTime in CheckSnakeInfo, and is compared against the protection
            /// duration.
            /// </summary>
            public float liveTime;
            public int length;
            public int maxLength;
            public int killCount;
            public int deadCount;
            /// <summary>
            /// -1 means not speeding. Any positive value is the real time of the last speed-up
            /// start or food drop, which times the next drop.
            /// </summary>
            public float lastSpdUpTime = -1f;
            public bool isDead;
            // 连续击杀
            public int conKillCount;
            // 无间断击杀次数
            public int liveKillCount;
            // 提示信息
            public Dictionary<int, int> killTipDic = new Dictionary<int, int>();
            // 上一次连杀的时间
            public float lastKillTime = -1f;
        }

        /// <summary>
        /// One square cell of the scene. X and Y are the world position of its lowest-x, lowest-y
        /// corner, in units.
        /// </summary>
        public class SceneGrid
        {
            private int _i;
            private int _j;
            private float _x;
            private float _y;
            /// <summary>
            /// Maps a snake ID to that snake's points in this cell. Empty sets are removed, so a
            /// key is present only while that snake has points here. This lets collision skip a
            /// snake's own points in one step.
            /// </summary>
            private Dictionary<int, HashSet<SnakePoint>> _snakePoints = new Dictionary<int, HashSet<SnakePoint>>();
            private HashSet<int> _foodIDs = new HashSet<int>();
            public SceneGrid(int i, int j, float x, float y)
            {
                _i = i;
                _j = j;
                _x = x;
                _y = y;
            }

            public int I
            {
                get { return _i; }
            }
            public int J
            {
                get { return _j; }
            }
            public float X
            {
                get { return _x; }
            }
            public float Y
            {
                get { return _y; }
            }

            public HashSet<int> FoodIDs
            {
                get { return _foodIDs; }
            }

            public Dictionary<int, HashSet<SnakePoint>> SnakePoints
            {
                get { return _snakePoints; }
            }

            public void AddFood(int foodID)
            {
                // 这个项目与服务器不一样，所以此处不用对格子内食物做限制
                if (!_foodIDs.Contains(foodID))
                {
                    _foodIDs.Add(foodID);
                }
            }

            public void RemoveFood(int foodID)
            {
                _foodIDs.Remove(foodID);
            }

            /// <summary>
            /// Also sets the point's back-reference to this cell. The caller must first remove the
            /// point from its previous cell, as UpdateSnakePoints does, or the point stays indexed
            /// in two cells.
            /// </summary>
            public void AddSnakePoint(SnakePoint sp)
            {
                if (!_snakePoints.ContainsKey(sp.snake.SnakeID))
                {
                    _snakePoints.Add(sp.snake.SnakeID, new HashSet<SnakePoint>());
                }
                _snakePoints[sp.snake.SnakeID].Add(sp);
                sp.grid = this;
            }

            /// <summary>
            /// Logs when the point is not recorded as being in this cell, but still removes it by
            /// snake ID and always clears sp.grid.
            /// </summary>
            public void RemoveSnakePoint(SnakePoint sp)
            {
                if (sp.grid != this)
                {
                    Debug.LogError("########### remove snake point error");
                }
                if (_snakePoints.ContainsKey(sp.snake.SnakeID))
                {
                    _snakePoints[sp.snake.SnakeID].Remove(sp);
                    if (_snakePoints[sp.snake.SnakeID].Count <= 0)
                    {
                        _snakePoints.Remove(sp.snake.SnakeID);
                    }
                }
                sp.grid = null;
            }
        }

        /// <summary>
        /// Indexed [i][j], with i along the map width (x) and j along the height (y).
        /// </summary>
        private SceneGrid[][] _grids;
        private GameMapConfig _mapConf;
        private LocalFoodMgr _foodMgr;
        private LocalAIMgr _aiMgr;
        private List<RankInfo> _rankList = new List<RankInfo>();
        private float _lastSortTime;
        /// <summary>
        /// Scratch list for eaten food IDs, because grid.FoodIDs cannot be changed while it is
        /// being enumerated.
        /// </summary>
        private List<int> _rmFoodList = new List<int>();
        /// <summary>
        /// Next automatic snake ID, starting at 1. It is used only when CreateSnake gets no
        /// positive uid.
        /// </summary>
        private int _snakeUID = 1;
        /// <summary>
        /// Stays -1 until the player's snake is first added.
        /// </summary>
        private int _selfSnakeID = -1;
        private int _foodUID = 1;
        /// <summary>
        /// The first credited kill of the match shows tip 1, once.
        /// </summary>
        private bool _hasFirstBlood = false;
        private Dictionary<int, SnakeInfo> _snakeInfoDic = new Dictionary<int, SnakeInfo>();

        // 在此函数中初始化与mapID相关的信息
        private LocalScene(int mapID)
        {
            _mapConf = GameMapConfig.Dic[mapID];

            // 初始化场景格子
            int gridCountI = _mapConf.Width / Constant.SCENE_GRIDE_SIZE;
            int gridCountJ = _mapConf.Height / Constant.SCENE_GRIDE_SIZE;
            _grids = new SceneGrid[gridCountI][];
            for (int i = 0; i < gridCountI; ++i)
            {
                _grids[i] = new SceneGrid[gridCountJ];
                for (int j = 0; j < gridCountJ; ++j)
                {
                    // Cell corner in pixels from the map's left edge, scaled to units. With width
                    // 1000 and cell size 300, column 1 starts at -500 + 300 = -200 pixels.
                    float x = (-_mapConf.Width / 2 + i * Constant.SCENE_GRIDE_SIZE) * Constant.PIXELS2UNIT;
                    float y = (-_mapConf.Height / 2 + j * Constant.SCENE_GRIDE_SIZE) * Constant.PIXELS2UNIT;
                    _grids[i][j] = new SceneGrid(i, j, x, y);
                }
            }

            // Both managers receive this scene, so they are created after the grid exists.
            _foodMgr = new LocalFoodMgr(this);
            _aiMgr = new LocalAIMgr(this);
        }

        // 自己蛇的ID
        public int SelfSnakeID { get { return _selfSnakeID; } }

        // 获取地图配置
        public GameMapConfig MapConf { get { return _mapConf; } }

        // 获取地图的格子信息
        public SceneGrid[][] Grids { get { return _grids; } }

        // 创建并返回Scene，scene初始化不包含food，snake信息
        public static LocalScene CreateScene(int mapID)
        {
            // An unknown mapID is logged and yields null instead of a scene.
            if (!GameMapConfig.Dic.ContainsKey(mapID))
            {
                Common.Log.Logger.Error("invalid mapID, id=" + mapID);
                return null;
            }
            LocalScene scene = new LocalScene(mapID);
            return scene;
        }

        // 初始化场景内容
        // 由于与Game有交互，再Game初始化好之后此接口调用
        public void Init()
        {
            // Foods are placed before the AIs, and the AI count comes from the map's MaxPlayer.
            _foodMgr.InitFoods();
            _aiMgr.InitAIs(this.MapConf.MaxPlayer);
        }

        // 创建一条蛇
        public SnakeWrap CreateSnake(string name, int skinID, int uid = -1)
        {
            // GetRandPos works in pixels; the result is scaled to units here, and positions are
            // converted back to short pixels below, truncating fractions.
            Vector3 pos = LocalTools.GetRandPos(this.MapConf) * Constant.PIXELS2UNIT;
            Vector3 dir = LocalTools.GetRandDir();

            // 1级蛇的节点数
            int nodeCount = LevelConfig.Dic[1].Node;
            float radisDis = LocalTools.GetRadisDis(LevelConfig.Dic[1]);

            SnakeWrap newSnake = new SnakeWrap();
            // A positive uid is used as given. Zero or a negative value takes the next counter
            // value, so the default -1 on the first call gives ID 1.
            newSnake.SnakeID = uid > 0 ? (short)uid : (short)_snakeUID++;
            newSnake.Name = name;
            newSnake.SkinID = (short)skinID;
            // New snakes start protected. The Snake's Protected flag is cleared in CheckSnakeInfo
            // once liveTime exceeds GlobalConfig 27.
            newSnake.Protect = true;
            newSnake.Len = (int)GlobalConfig.Dic[7].Value;
            newSnake.Pos = new Vector2Wrap();
            newSnake.Pos.X = (short)(pos.x / Constant.PIXELS2UNIT);
            newSnake.Pos.Y = (short)(pos.y / Constant.PIXELS2UNIT);
            newSnake.Dir = new Vector2Wrap();
            newSnake.Dir.X = (short)(dir.x / Constant.PIXELS2UNIT);
            newSnake.Dir.Y = (short)(dir.y / Constant.PIXELS2UNIT);
            newSnake.WantedDir = new Vector2Wrap();
            newSnake.WantedDir.X = (short)(dir.x / Constant.PIXELS2UNIT);
            newSnake.WantedDir.Y = (short)(dir.y / Constant.PIXELS2UNIT);
            newSnake.NodesPos = new Vector2Wrap[nodeCount];
            for (int i = 0; i < nodeCount; ++i)
            {
                // Node 0 is the head, and later nodes trail backwards along -dir, radisDis apart.
                // With radisDis 0.2, node 3 sits 0.6 units behind the head.
                Vector3 p = pos - i * dir * radisDis;
                newSnake.NodesPos[i] = new Vector2Wrap();
                newSnake.NodesPos[i].X = (short)(p.x / Constant.PIXELS2UNIT);
                newSnake.NodesPos[i].Y = (short)(p.y / Constant.PIXELS2UNIT);
            }
            newSnake.BuffIDs = new short[0];
            newSnake.BuffTimes = new float[0];
            return newSnake;
        }

        /// <summary>
        /// Returns null for an unknown food config. It assigns a fresh Uid and stores res as the
        /// growth the food gives, with the position in pixels. The caller must register the food
        /// with App.Game and its cell itself.
        /// </summary>
        public FoodWrap CreateFood(int foodConfID, int res, Vector3 pos)
        {
            if (!FoodConfig.Dic.ContainsKey(foodConfID))
            {
                return null;
            }
            FoodConfig confg = FoodConfig.Dic[foodConfID];
            FoodWrap food = new FoodWrap();
            food.Id = (short)confg.Id;
            food.Uid = _foodUID++;
            food.Res = (short)res;
            food.Pos = new Vector2Wrap();
            food.Pos.X = (short)(pos.x / Constant.PIXELS2UNIT);
            food.Pos.Y = (short)(pos.y / Constant.PIXELS2UNIT);
            return food;
        }

        /// <summary>
        /// Collisions run first, so deaths and eaten food are settled before CheckSnakeInfo records
        /// lengths and ranks.
        /// </summary>
        public void Update()
        {
            CheckCollision();
            CheckSnakeInfo();
            _foodMgr.Update();
            _aiMgr.Update();
        }

        /// <summary>
        /// Ignored for dying snakes and for IDs never passed to AddSnake. Turning speed on needs a
        /// length strictly above GlobalConfig 30, otherwise the request is dropped. Turning it on
        /// resets the drop timer, so the first drop comes after a full interval.
        /// </summary>
        public void SpdUpSnake(int snakeID, bool v)
        {
            Snake snake = App.Game.GetSnakeByUID(snakeID);
            if (snake != null && snake.DieTime <= 0)
            {
                if (!_snakeInfoDic.ContainsKey(snakeID)) { return; }
                if (v == false)
                {
                    _snakeInfoDic[snakeID].lastSpdUpTime = -1;
                    snake.SpdUp = false;
                }
                else if (snake.Length > GlobalConfig.Dic[30].Value)
                {
                    _snakeInfoDic[snakeID].lastSpdUpTime = Time.realtimeSinceStartup;
                    snake.SpdUp = true;
                }
            }
        }

        /// <summary>
        /// For each living snake, re-buckets its points, then scans the 3x3 cells around the head
        /// cell, clamped at the map edges. The first snake-on-snake hit kills that snake and ends
        /// the whole pass, so the remaining snakes wait for the next Update.
        /// </summary>
        private void CheckCollision()
        {
            // 遍历所有的蛇头和相应的格子，以蛇头为参考采取一定范围的碰撞检测
            foreach (Snake snake in App.Game.Snakes)
            {
                if (snake.IsDestroyed || snake.DieTime > 0)
                {
                    continue;
                }
                UpdateSnakePoints(snake);
                // UpdateSnakePoints may have just killed the snake for leaving the map.
                if (snake.IsDestroyed || snake.DieTime > 0)
                {
                    continue;
                }
                if (snake.SnakePoints[0].grid == null)
                {
                    continue;
                }

                float snakeRadius = snake.Radius;
                SceneGrid head = snake.SnakePoints[0].grid;
                // The clamp keeps the scan inside the grid. A head in column 0 scans columns 0 and
                // 1 only.
                for (int i = System.Math.Max(0, head.I-1); i <= System.Math.Min(head.I + 1, _grids.Length - 1); ++i)
                {
                    for (int j = System.Math.Max(0, head.J - 1); j <= System.Math.Min(head.J + 1, _grids[i].Length - 1); ++j)
                    {
                        Snake collider = CheckSnakeCollision(snake, _grids[i][j]);
                        if (collider != null)
                        {
                            SnakeDie(snake, collider);
                            return;
                        }
                        // Food in a cell is checked only after that cell produced no collision.
                        CheckFoodCollision(snake, _grids[i][j]);
                    }
                }
            }
        }

        // 确保snake的每一个节点都在正确的格子里
        private void UpdateSnakePoints(Snake snake)
        {
            for (int i = 0; i < snake.SnakePoints.Count; ++i)
            {
                SnakePoint sp = snake.SnakePoints[i];
                SceneGrid grid = GetGrid(sp.pos);
                if (grid == null)
                {
                    SnakeDie(snake, null);
                    break;
                }
                if (sp.grid != grid)
                {
                    if (sp.grid != null)
                    {
                        sp.grid.RemoveSnakePoint(sp);
                    }
                    grid.AddSnakePoint(sp);
                }
            }
        }

        /// <summary>
        /// A food is eaten when the head is closer than the sum of both radii, which are in pixels
        /// and converted to units. Radii of 10 and 20 give a 30-pixel reach. Matches are collected
        /// first and then processed, because the cell's set cannot change during the foreach.
        /// </summary>
        private void CheckFoodCollision(Snake snake, SceneGrid grid)
        {
            if (snake.IsDestroyed || snake.DieTime > 0)
            {
                return;
            }

            float snakeRadius = snake.Radius;
            foreach (int foodUID in grid.FoodIDs)
            {
                Food food = App.Game.GetFood(foodUID);
                if (food == null)
                {
                    continue;
                }
                if (Vector3.Distance(food.Pos, snake.SnakePoints[0].pos) < (food.Conf.C_radius + snakeRadius) * Constant.PIXELS2UNIT)
                {
                    _rmFoodList.Add(foodUID);
                }
            }
            for (int i = 0; i < _rmFoodList.Count; ++i)
            {
                int foodUID = _rmFoodList[i];
                grid.RemoveFood(foodUID);
                // The food is read before FoodRemove so its Res is still available. Eating moves
                // that amount from the food manager's total into the snake's length.
                int foodRes = App.Game.GetFood(foodUID).Res;
                _foodMgr.TotalRes -= foodRes;
                snake.Length += foodRes;
                App.Game.FoodRemove(foodUID, snake.SnakeID);
            }
            // Cleared so the next cell starts with an empty list.
            _rmFoodList.Clear();
        }

        /// <summary>
        /// Updates stats for every registered living snake. Snakes that App.Game no longer has, or
        /// that are dying, are flagged isDead and skipped from then on. When more than 3 seconds of
        /// real time have passed since the last sort, it also rebuilds and publishes the ranking.
        /// </summary>
        private void CheckSnakeInfo()
        {
            bool needSort = false;
            // _lastSortTime starts at 0, so the first ranking appears once real time passes 3
            // seconds.
            if (Time.realtimeSinceStartup - _lastSortTime > 3.0f)
            {
                _rankList.Clear();
                _lastSortTime = Time.realtimeSinceStartup;
                needSort = true;
            }
            foreach (KeyValuePair<int, SnakeInfo> pair in _snakeInfoDic)
            {
                if (pair.Value.isDead)
                {
                    continue;
                }
                Snake snake = App.Game.GetSnakeByUID(pair.Key);
                if (snake == null || snake.IsDestroyed || snake.DieTime > 0)
                {
                    pair.Value.isDead = true;
                    continue;
                }
                // Spawn protection ends once the accumulated liveTime exceeds GlobalConfig 27.
                if (snake.Protected && pair.Value.liveTime > GlobalConfig.Dic[27].Value)
                {
                    snake.Protected = false;
                }
                pair.Value.length = snake.Length;
                pair.Value.maxLength = System.Math.Max(pair.Value.maxLength, snake.Length);
                // liveTime uses scaled frame time, while speed-up drops and sorting use unscaled
                // real time.
                pair.Value.liveTime += Time.deltaTime;
                if (needSort)
                {
                    RankInfo info = new RankInfo();
                    info.SnakeID = snake.SnakeID;
                    info.SkinID = snake.SkinID;
                    info.Name = snake.Name;
                    info.Length = snake.Length;
                    info.Kill = pair.Value.killCount;
                    info.Dead = pair.Value.deadCount;
                    _rankList.Add(info);
                }

                // 加速掉食物
                if (pair.Value.lastSpdUpTime > 0 && Time.realtimeSinceStartup - pair.Value.lastSpdUpTime > GlobalConfig.Dic[25].Value)
                {
                    pair.Value.lastSpdUpTime = Time.realtimeSinceStartup;
                    int foodRes = (int)GlobalConfig.Dic[11].Value;
                    SnakePoint tail = snake.SnakePoints[snake.SnakePoints.Count - 1];
                    // 随机掉食物
                    FoodConfig fc = FoodConfig.Arr[Random.Range(0, 6)];
                    FoodWrap food = CreateFood(fc.Id, foodRes, tail.pos);
                    App.Game.AddFood(food);
                    tail.grid.AddFood(food.Uid);
                    // Dropped food is added to the manager's total, just as eaten food is
                    // subtracted.
                    _foodMgr.TotalRes += foodRes;
                    snake.Length -= foodRes;
                    if (snake.Length < GlobalConfig.Dic[30].Value)
                    {
                        snake.SpdUp = false;
                        pair.Value.lastSpdUpTime = -1;
                    }
                }
            }
            if (needSort)
            {
                // Sorts by descending length.
                _rankList.Sort(delegate (RankInfo a, RankInfo b)
                {
                    return b.Length - a.Length;
                });
                List<RankInfo> topTen = new List<RankInfo>();
                for (int i = 0; i < _rankList.Count; ++i)
                {
                    // Ranks are 1-based, and the first ten go to UpdateTopTen. SelfRank is updated
                    // only while the player's snake is alive and listed.
                    _rankList[i].Rank = i + 1;
                    if (i < 10)
                    {
                        topTen.Add(_rankList[i]);
                    }
                    if (_rankList[i].SnakeID == _selfSnakeID)
                    {
                        App.Game.SelfRank.Rank = _rankList[i].Rank;
                        App.Game.SelfRank.Kill = _rankList[i].Kill;
                        App.Game.SelfRank.Dead = _rankList[i].Dead;
                    }
                }
                App.Game.UpdateTopTen(topTen);
                App.UI.GetUI("Game").Refresh();
            }
        }

        /// <summary>
        /// Returns the first other snake with a point in this cell overlapping this snake's head. A
        /// protected snake never collides, and points of protected snakes are ignored. In a
        /// head-to-head touch, the other head is skipped only when this snake's radius is larger.
        /// With equal radii, the snake being checked dies.
        /// </summary>
        private Snake CheckSnakeCollision(Snake snake, SceneGrid grid)
        {
            if (snake.Protected)
            {
                return null;
            }

            Snake collider = null;
            float snakeRadius = snake.Radius;
            foreach (KeyValuePair<int, HashSet<SnakePoint>> pair in grid.SnakePoints)
            {
                // The inner break only leaves the point loop, so this stops the outer loop once a
                // collider is found.
                if (collider != null)
                {
                    break;
                }
                if (pair.Key == snake.SnakeID)
                {
                    continue;
                }
                foreach (SnakePoint sp in pair.Value)
                {
                    if (sp.snake.Protected)
                    {
                        continue;
                    }
                    float otherRadius = sp.snake.Radius;
                    // 在圆内，则看头部接触到了谁
                    if (Vector3.Distance(sp.pos, snake.SnakePoints[0].pos) < (otherRadius + snakeRadius) * Constant.PIXELS2UNIT)
                    {
                        // 对方的头部撞到了自己不算碰撞
                        if (sp == sp.snake.SnakePoints[0] && snakeRadius > otherRadius)
                        {
                            continue;
                        }
                        collider = sp.snake;
                        break;
                    }
                }
            }
            return collider;
        }

        private void SnakeDie(Snake snake, Snake killer)
        {
            // For the player's snake, coins are the length integer-divided by LengthReward, so 250
            // over 100 gives 2. Stats are read before the record is reset. The abort screen is
            // scheduled through App.LateExcute and shown only if the match result screen is not
            // already active.
            if (snake == App.Game.SelfSnake)
            {
                int coin = snake.Length / _mapConf.LengthReward;
                int killCount = 0;
                int liveTime = 0;
                if (_snakeInfoDic.ContainsKey(snake.SnakeID))
                {
                    killCount = _snakeInfoDic[snake.SnakeID].killCount;
                    App.Game.AccountInfo.LocalMaxLength = _snakeInfoDic[snake.SnakeID].maxLength;
                    liveTime = (int)_snakeInfoDic[snake.SnakeID].liveTime;
                }
                App.LateExcute(1, delegate ()
                {
                    if (!App.UI.GetUI("MatchResult").IsActived)
                    {
                        UIMatchAbort abortUI = App.UI.Active("MatchAbort") as UIMatchAbort;
                        abortUI.SetInfo(snake.Length, App.Game.AccountInfo.LocalMaxLength, killer != null ? killer.Name : string.Empty, liveTime, coin, killCount, 0);
                        UIJoystack joystack = App.UI.GetUI("Joystack") as UIJoystack;
                        joystack.Reset();
                    }
                });
            }
            // A kill is credited, and food dropped, only when the killer is a registered snake.
            // Deaths from leaving the map give neither.
            if (killer != null && _snakeInfoDic.ContainsKey(killer.SnakeID))
            {
                // 更新击杀蛇的信息

                if (Time.realtimeSinceStartup - _snakeInfoDic[killer.SnakeID].lastKillTime < GlobalConfig.Dic[64].Value)
                {
                    _snakeInfoDic[killer.SnakeID].conKillCount += 1;
                    switch (_snakeInfoDic[killer.SnakeID].conKillCount)
                    {
                        case 2:
                            this.AddKillTip(2, killer.SnakeID, killer.Name, killer.SkinID);
                            break;
                        case 3:
                            this.AddKillTip(3, killer.SnakeID, killer.Name, killer.SkinID);
                            break;
                        case 4:
                            this.AddKillTip(4, killer.SnakeID, killer.Name, killer.SkinID);
                            break;
                        default:
                            if (_snakeInfoDic[killer.SnakeID].conKillCount >= 5)
                            {
                                this.AddKillTip(5, killer.SnakeID, killer.Name, killer.SkinID);
                            }
                            break;
                    }
                }
                else
                {
                    _snakeInfoDic[killer.SnakeID].conKillCount = 1;
                }
                _snakeInfoDic[killer.SnakeID].lastKillTime = Time.realtimeSinceStartup;

                // Counts kills in this life, and RemoveSnake resets it. The 6th to 12th kills show
                // tips 6 to 12, and every later kill shows tip 13. One kill can trigger several
                // tips.
                _snakeInfoDic[killer.SnakeID].liveKillCount += 1;
                switch (_snakeInfoDic[killer.SnakeID].liveKillCount)
                {
                    case 6:
                        this.AddKillTip(6, killer.SnakeID, killer.Name, killer.SkinID);
                        break;
                    case 7:
                        this.AddKillTip(7, killer.SnakeID, killer.Name, killer.SkinID);
                        break;
                    case 8:
                        this.AddKillTip(8, killer.SnakeID, killer.Name, killer.SkinID);
                        break;
                    case 9:
                        this.AddKillTip(9, killer.SnakeID, killer.Name, killer.SkinID);
                        break;
                    case 10:
                        this.AddKillTip(10, killer.SnakeID, killer.Name, killer.SkinID);
                        break;
                    case 11:
                        this.AddKillTip(11, killer.SnakeID, killer.Name, killer.SkinID);
                        break;
                    case 12:
                        this.AddKillTip(12, killer.SnakeID, killer.Name, killer.SkinID);
                        break;
                    default:
                        if (_snakeInfoDic[killer.SnakeID].liveKillCount >= 13)
                        {
                            this.AddKillTip(13, killer.SnakeID, killer.Name, killer.SkinID);
                        }
                        break;
                }
                _snakeInfoDic[killer.SnakeID].killCount += 1;
                if (!_hasFirstBlood)
                {
                    this.AddKillTip(1, killer.SnakeID, killer.Name, killer.SkinID);
                    _hasFirstBlood = true;
                }
                // Drops up to LostNum foods, each worth LostExp, spread along the body from point
                // 1, so the head never drops. A point i qualifies once lostCount * step <= i. With
                // 30 points and LostNum 10, step is 3 and drops land at points 1, 3, 6, 9 and so
                // on up to 27. Points without a cell are skipped.
                int lostNum = snake.LvConf.LostNum;
                int lostExp = snake.LvConf.LostExp;
                float step = (float)(snake.SnakePoints.Count) / lostNum;
                for (int i = 1, lostCount = 0; i < snake.SnakePoints.Count && lostCount < lostNum; ++i)
                {
                    if (lostCount * step <= i && snake.SnakePoints[i].grid != null)
                    {
                        // 随机生成
                        FoodConfig fc = FoodConfig.Arr[Random.Range(0, 6)];
                        FoodWrap food = CreateFood(fc.Id, lostExp, snake.SnakePoints[i].pos);
                        App.Game.AddFood(food);
                        snake.SnakePoints[i].grid.AddFood(food.Uid);
                        _foodMgr.TotalRes += lostExp;
                        lostCount += 1;
                    }
                }
            }
            if (_snakeInfoDic.ContainsKey(snake.SnakeID))
            {
                _snakeInfoDic[snake.SnakeID].isDead = true;
                _snakeInfoDic[snake.SnakeID].deadCount += 1;
            }

            // Clears the grid entries and the per-life record before App.Game removes the snake.
            this.RemoveSnake(snake);
            App.Game.SnakeRemove(snake.SnakeID, true);
            this.SpdUpSnake(snake.SnakeID, false);
        }

        /// <summary>
        /// Counts how often each tip ID was earned by this snake, then shows the tip on the Game UI
        /// with the killer's name and skin. Unregistered snakes get nothing.
        /// </summary>
        private void AddKillTip(int tipID, int snakeID, string name, int skinID)
        {
            if (_snakeInfoDic.ContainsKey(snakeID))
            {
                Dictionary<int, int> tips = _snakeInfoDic[snakeID].killTipDic;
                if (!tips.ContainsKey(tipID))
                {
                    tips.Add(tipID, 1);
                }
                else
                {
                    tips[tipID] += 1;
                }
                UIGame ui = App.UI.GetUI("Game") as UIGame;
                ui.ShowKillTip(tipID, name, 0, skinID);
            }
        }
        /// <summary>
        /// Registers a new snake or re-registers a respawn. It resets the life-specific fields but
        /// keeps killCount, deadCount, maxLength and the tip counts. The player's snake gets the
        /// player's icon, and others get a random configured icon. Only points inside the map are
        /// indexed; a point outside is caught by UpdateSnakePoints on the next Update.
        /// </summary>
        public void AddSnake(Snake snake)
        {
            if (!_snakeInfoDic.ContainsKey(snake.SnakeID))
            {
                _snakeInfoDic.Add(snake.SnakeID, new SnakeInfo());
            }
            _snakeInfoDic[snake.SnakeID].liveTime = 0;
            _snakeInfoDic[snake.SnakeID].name = snake.Name;
            _snakeInfoDic[snake.SnakeID].skinID = snake.SkinID;
            _snakeInfoDic[snake.SnakeID].length = snake.Length;
            _snakeInfoDic[snake.SnakeID].isDead = false;
            int[] iconIDs = CreatePlayerConfig.Arr[0].RandIconIDs;
            _snakeInfoDic[snake.SnakeID].iconID = snake == App.Game.SelfSnake ? App.Game.Player.IconID : iconIDs[Random.Range(0, iconIDs.Length)];
            // Set only the first time, so the ID recorded is the first one seen for the player's
            // snake.
            if (snake == App.Game.SelfSnake && _selfSnakeID < 0)
            {
                _selfSnakeID = snake.SnakeID;
            }
            for (int i = 0; i < snake.SnakePoints.Count; ++i)
            {
                SnakePoint sp = snake.SnakePoints[i];
                SceneGrid grid = GetGrid(sp.pos);
                if (grid != null)
                {
                    grid.AddSnakePoint(sp);
                }
            }
        }

        /// <summary>
        /// Flags the snake dead and clears its per-life streak, speed and time fields. Lifetime
        /// totals are kept. Every point that has a cell is removed from it.
        /// </summary>
        public void RemoveSnake(Snake snake)
        {
            if(_snakeInfoDic.ContainsKey(snake.SnakeID))
            {
                _snakeInfoDic[snake.SnakeID].isDead = true;
                _snakeInfoDic[snake.SnakeID].lastSpdUpTime = -1;
                _snakeInfoDic[snake.SnakeID].length = 0;
                _snakeInfoDic[snake.SnakeID].lastKillTime = -1f;
                _snakeInfoDic[snake.SnakeID].conKillCount = 0;
                _snakeInfoDic[snake.SnakeID].liveKillCount = 0;
                _snakeInfoDic[snake.SnakeID].liveTime = 0;
            }
            for (int i = 0; i < snake.SnakePoints.Count; ++i)
            {
                SnakePoint sp = snake.SnakePoints[i];
                if (sp.grid != null)
                {
                    sp.grid.RemoveSnakePoint(sp);
                }
            }
        }

        /// <summary>
        /// Converts units to a pixel offset from the map's left and bottom edges, then
        /// integer-divides by the cell size. The explicit negative checks come first because the
        /// int cast truncates toward zero. Without them, an offset of -50 with cell size 100 would
        /// wrongly map to cell 0.
        /// </summary>
        public SceneGrid GetGrid(Vector3 pos)
        {
            if ((pos.x / Constant.PIXELS2UNIT + MapConf.Width / 2) < 0)
            {
                return null;
            }

            if ((pos.y / Constant.PIXELS2UNIT + MapConf.Height / 2) < 0)
            {
                return null;
            }

            int i = (int)(pos.x / Constant.PIXELS2UNIT + MapConf.Width / 2) / Constant.SCENE_GRIDE_SIZE;
            int j = (int)(pos.y / Constant.PIXELS2UNIT + MapConf.Height / 2) / Constant.SCENE_GRIDE_SIZE;

            if (i < 0 || i >= _grids.Length)
            {
                return null;
            }
            if (j < 0 || j >= _grids[i].Length)
            {
                return null;
            }
            return _grids[i][j];
        }
    }
}
