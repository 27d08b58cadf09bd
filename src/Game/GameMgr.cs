/*
 * Runs one snake match on the client: it holds the live snakes and foods keyed by id, applies the
 * server's updates to them, and drives the per-frame work. Init must run first to find the map
 * transforms. Start for a server match, or StartLocal for the local scene, then sizes the map and
 * a grid of food cells. Foods are filed by grid cell, so Update touches only cells near the
 * camera. Stop or Reset halts Update and FixedUpdate.
 */
using System.Collections.Generic;
using Common.Log;
using Game.UI;
using UnityEngine;
using Logger = Common.Log.Logger;

namespace Game
{
    public class GameMgr
    {
        public const string SNAKE = "Snake";
        public const string FOOD = "Food";

        /// <summary>
        /// One cell of the food grid: the ids of foods filed under it and whether it was inside the
        /// camera view on the previous Update.
        /// </summary>
        class FoodGrid
        {
            public bool lastInView = false;
            public HashSet<int> foodIDs = new HashSet<int>();
        }

        Transform _mapTrans;
        Transform _mapBordTrans;
        /// <summary>
        /// Gates Update and FixedUpdate; set by Start and StartLocal, cleared by Stop and Reset.
        /// </summary>
        bool _isRunning;
        GameMapConfig _mapConf;
        float _remainSeconds;
        float _camSize;
        int _selfSnakeID;
        /// <summary>
        /// Grid size in cells, each cell Constant.SCENE_GRIDE_SIZE map units wide; zero after
        /// Reset.
        /// </summary>
        int _gridWidth;
        int _gridHeight;
        FoodGrid[,] _gridFoodRefs; //当前地图各网格的食物是否显示在屏幕

        AccountInfo _accountInfo;
        Player _player;
        LocalScene _localScene;

        RankInfo _selfRank = new RankInfo();
        List<RankInfo> _topTen = new List<RankInfo>(10);
        List<GroupInfo> _topGroups = new List<GroupInfo>(8);

        Dictionary<int, Snake> _gameSnakeDic = new Dictionary<int, Snake>();
        Dictionary<int, Food> _gameFoodDic = new Dictionary<int, Food>();
        GameServerInfo _gsInfo = new GameServerInfo();
        /// <summary>
        /// Ids of destroyed snakes are collected during Update and removed after the loop, because
        /// a Dictionary cannot be changed while it is being enumerated.
        /// </summary>
        List<int> _snakeRemoveUIDs = new List<int>();

        public GameMapConfig MapConf
        {
            get { return _mapConf; }
        }

        public float RemainSeconds
        {
            get { return _remainSeconds; }
            set { _remainSeconds = value; }
        }

        public Transform MapTrans
        {
            get { return _mapTrans; }
        }

        public Player Player { get { return _player; } set { _player = value; } }
        public AccountInfo AccountInfo { get { return _accountInfo; } set { _accountInfo = value; } }
        public List<RankInfo> TopTen { get { return _topTen; } }
        public List<GroupInfo> TopGroups { get { return _topGroups; } }
        public RankInfo SelfRank { get { return _selfRank; } set { _selfRank = value; } }
        public ICollection<Snake> Snakes { get { return _gameSnakeDic.Values; } }
        public ICollection<Food> Foos { get { return _gameFoodDic.Values; } }
        public Snake SelfSnake { get { return GetSnakeByUID(_selfSnakeID); } }
        public LocalScene LocalScene { get { return _localScene; } }
        public GameServerInfo GSInfo { get { return _gsInfo; } }

        public void Init()
        {
            // Must run before Start, StartLocal or Reset, which scale these transforms.
            _mapTrans = App.Instance.GameRoot.transform.Find("Map");
            _mapBordTrans = App.Instance.GameRoot.transform.Find("MapBord");
        }

        /// <summary>
        /// Projects the point to screen pixels and checks it against the screen rectangle, edges
        /// included.
        /// </summary>
        public bool IsInView(Vector3 pos)
        {
            Vector3 screenPos = App.Instance.MainCam.WorldToScreenPoint(pos);
            if (screenPos.x <= Screen.width && screenPos.x >= 0 && screenPos.y <= Screen.height && screenPos.y >= 0)
                return true;

            return false;
        }

        /// <summary>
        /// Starts play against the local scene of map 11. The grid, scene and timer are built only
        /// when no local scene exists, so a later call without reset keeps them and only adds the
        /// player's snake again. Pass reset to tear down the previous round first.
        /// </summary>
        public void StartLocal(bool reset = false)
        {
            if(reset)
                Reset();

            if (_localScene == null)
            {
                _mapConf = GameMapConfig.Dic[11];
                _gridWidth = _mapConf.Width/Constant.SCENE_GRIDE_SIZE;
                _gridHeight = _mapConf.Height/Constant.SCENE_GRIDE_SIZE;
                _gridFoodRefs = new FoodGrid[_gridWidth, _gridHeight];
                for (int i = 0; i < _gridWidth; i++)
                {
                    for (int j = 0; j < _gridHeight; j++)
                    {
                        _gridFoodRefs[i, j] = new FoodGrid();
                    }
                }

                _localScene = Game.LocalScene.CreateScene(11);
                _remainSeconds = _mapConf.PlayTime;

                _localScene.Init();

            }

            SnakeWrap snakeWrap = _localScene.CreateSnake(App.Game.Player.NickName, App.Game.Player.SkinId, _localScene.SelfSnakeID);
            _selfSnakeID = snakeWrap.SnakeID;
            AddSnake(snakeWrap);

            // The map quad is scaled to the grid size in cells, and the border to a quarter of the
            // map size plus 4 each way. For a 400 by 200 map with 20-unit cells that is 20 by 10
            // and 104 by 54.
            Vector3 mapSize = new Vector3(_mapConf.Width/Constant.SCENE_GRIDE_SIZE, _mapConf.Height/Constant.SCENE_GRIDE_SIZE, 1);
            _mapTrans.localScale = mapSize;
            _mapBordTrans.localScale = new Vector3(_mapConf.Width/4 + 4, _mapConf.Height/4 + 4, 1);
            _camSize = Constant.CAME_BASE_SIZE;
            App.UI.Active("Joystack");
            App.UI.Active("Game");
            _isRunning = true;
        }

        /// <summary>
        /// Starts a server-driven match: builds an empty food grid for the map, takes the remaining
        /// time and own snake id from the caller, and scales the map. Snakes and foods are not
        /// created here; they arrive later through AddSnake, AddFood and GridFoodAdd.
        /// </summary>
        public void Start(int mapID, float remainSeconds, int snakeID)
        {
            _mapConf = GameMapConfig.Dic[mapID];
            _gridWidth = _mapConf.Width/Constant.SCENE_GRIDE_SIZE;
            _gridHeight = _mapConf.Height/Constant.SCENE_GRIDE_SIZE;
            _gridFoodRefs = new FoodGrid[_gridWidth, _gridHeight];
            for(int i=0; i<_gridWidth; i++)
            {
                for(int j=0; j<_gridHeight ; j++)
                {
                    _gridFoodRefs[i, j] = new FoodGrid();
                }
            }
            _remainSeconds = remainSeconds;

            _selfSnakeID = snakeID;

            Vector3 mapSize = new Vector3(_mapConf.Width/Constant.SCENE_GRIDE_SIZE, _mapConf.Height/Constant.SCENE_GRIDE_SIZE, 1);
            _mapTrans.localScale = mapSize;
            _mapBordTrans.localScale = new Vector3(_mapConf.Width/4+4, _mapConf.Height/4+4, 1);
            _camSize = Constant.CAME_BASE_SIZE;
            App.UI.Active("Joystack");
            App.UI.Active("Game");
            _isRunning = true;
        }

        /// <summary>
        /// A new id creates the snake. A known id logs an error, destroys the old snake and puts a
        /// fresh one in its place, so the later message wins. In both cases the local scene, when
        /// there is one, is told about the new snake.
        /// </summary>
        public void AddSnake(SnakeWrap snakeWrap)
        {
            if (!_gameSnakeDic.ContainsKey(snakeWrap.SnakeID))
            {
                Snake snake = Snake.CreateSnake(snakeWrap);
                _gameSnakeDic.Add(snake.SnakeID, snake);

                if (LocalScene != null)
                    LocalScene.AddSnake(snake);
            }
            else
            {
                Logger.Error("duiplicate add snake, uid=" + snakeWrap.SnakeID);
                _gameSnakeDic[snakeWrap.SnakeID].Destroy();

                _gameSnakeDic[snakeWrap.SnakeID] = Snake.CreateSnake(snakeWrap);
                if (LocalScene != null)
                    LocalScene.AddSnake(_gameSnakeDic[snakeWrap.SnakeID]);
            }
        }

        public void UpdateTopTen(List<RankInfo> ranks)
        {
            _topTen.Clear();
            _topTen.AddRange(ranks);
        }

        public void UpdateTopGroups(List<GroupInfo> groups)
        {
            _topGroups.Clear();
            _topGroups.AddRange(groups);
        }

        public void Stop()
        {
            _isRunning = false;
        }

        /// <summary>
        /// 计算坐标点所属的food网格索引
        /// </summary>
        /// <param name="pos"></param>
        /// <returns>网格一维数据的索引</returns>
        public int GetZoomIdx(Vector3 pos)
        {
            // Flattens the cell row by row: with 20 columns, cell (3, 2) gives 3 + 2 * 20 = 43.
            var gridIdx = GetGridIdx(pos);
            return gridIdx.Key + gridIdx.Value*_gridWidth;
        }

        /// <summary>
        /// Destroys every snake and food, clears the rankings, resets the camera and hides the map
        /// by scaling it to zero. The grid is emptied before it is dropped, and with the sizes set
        /// to 0 a second Reset skips the grid loop. The timer and map config are left unchanged.
        /// </summary>
        public void Reset()
        {
            _isRunning = false;
            foreach (KeyValuePair<int, Snake> snake in _gameSnakeDic)
            {
                snake.Value.Destroy();
            }

            foreach (KeyValuePair<int, Food> food in _gameFoodDic)
            {
                food.Value.Destroy();
            }
            _gameSnakeDic.Clear();
            _gameFoodDic.Clear();
            _topTen.Clear();
            _topGroups.Clear();



            App.Instance.MainCam.orthographicSize = Constant.CAME_BASE_SIZE;
            _mapBordTrans.transform.localScale = Vector3.zero;
            _mapTrans.transform.localScale = Vector3.zero;

            for (int i = 0; i < _gridWidth; i++)
            {
                for (int j = 0; j < _gridHeight; j++)
                {
                    _gridFoodRefs[i, j].foodIDs.Clear();
                }
            }

            _gridWidth = 0;
            _gridHeight = 0;
            _gridFoodRefs = null;
            _localScene = null;
            _selfSnakeID = 0;
        }

        public void DeInit()
        {

        }

        /// <summary>
        /// Order per frame: update the snakes and note the destroyed ones, show or hide food by
        /// grid cell, remove the noted snakes, then update the local scene.
        /// </summary>
        public void Update()
        {
            if (!_isRunning)
                return;

            foreach (KeyValuePair<int, Snake> snake in _gameSnakeDic)
            {
                snake.Value.Update();

                if (snake.Value.IsDestroyed)
                {
                    _snakeRemoveUIDs.Add(snake.Key);
                }
            }

            // The camera's screen corners give the range of cells in view.
            Vector3 leftBottomPos = App.Instance.MainCam.ScreenToWorldPoint(Vector3.zero);
            Vector3 rightUpPos = App.Instance.MainCam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
            var leftBottomGridIdx = GetGridIdx(leftBottomPos);
            var rightUpGridIdx = GetGridIdx(rightUpPos);

            // The range is widened by one cell on each side and clamped to the grid. Cells just
            // outside the view are then still visited, so food shown in them last frame can be
            // hidden.
            for (int i = System.Math.Max(0, leftBottomGridIdx.Key - 1); i <= System.Math.Min(rightUpGridIdx.Key + 1, _gridWidth - 1); i++)
            {
                for (int j = System.Math.Max(0, leftBottomGridIdx.Value - 1); j <= System.Math.Min(rightUpGridIdx.Value + 1, _gridHeight - 1); j++)
                {
                    // Empty cells are skipped without updating lastInView, since they hold no food
                    // to hide.
                    if (_gridFoodRefs[i, j].foodIDs.Count == 0)
                        continue;

                    bool curInView = (i >= leftBottomGridIdx.Key && i <= rightUpGridIdx.Key && j >= leftBottomGridIdx.Value && j <= rightUpGridIdx.Value);
                    if (curInView)
                    {
                        HashSet<int> foodIDs = _gridFoodRefs[i, j].foodIDs;
                        foreach (int foodID in foodIDs)
                        {
                            // A cell may list an id whose food is gone, so each id is checked
                            // first.
                            if (_gameFoodDic.ContainsKey(foodID))
                            {
                                _gameFoodDic[foodID].Update();
                            }
                        }
                    }
                    else if(_gridFoodRefs[i, j].lastInView)
                    {
                        HashSet<int> foodIDs = _gridFoodRefs[i, j].foodIDs;
                        foreach (int foodID in foodIDs)
                        {
                            // Food drawn while the cell was in view is switched off once the cell
                            // leaves it; a missing game object is skipped.
                            if (_gameFoodDic.ContainsKey(foodID) && _gameFoodDic[foodID].Obj)
                                _gameFoodDic[foodID].Obj.SetActive(false);
                        }
                    }
                    _gridFoodRefs[i, j].lastInView = curInView;

                }
            }

            foreach (int uid in _snakeRemoveUIDs)
            {
                _gameSnakeDic.Remove(uid);
            }
            _snakeRemoveUIDs.Clear();

            if (_localScene != null)
            {
                _localScene.Update();
            }
        }

        /// <summary>
        /// Counts the match time down; inside FixedUpdate, Unity's Time.deltaTime is the fixed
        /// step. Nothing clamps the value at zero.
        /// </summary>
        public void FixedUpdate()
        {
            if (!_isRunning)
                return;

            _remainSeconds -= Time.deltaTime;
        }

        /// <summary>
        /// Runs even when the match is stopped, as long as the own snake exists.
        /// </summary>
        public void LateUpdate()
        {
            Snake snake = App.Game.SelfSnake;
            if (snake != null)
            {
                // Zoom grows with the snake radius once the radius passes the configured value.
                // With a radius of 6 and a configured value of 4 the target is 1.5 times the base
                // size; smaller snakes stay at the base size.
                _camSize = Mathf.Max(1, snake.Radius / GlobalConfig.Dic[GlobalConfIDs.CAME_SIZE].Value) * Constant.CAME_BASE_SIZE;
                // The camera size moves 20 percent of the remaining gap each frame, so the zoom
                // eases in instead of jumping.
                float camSize = Mathf.Lerp(App.Instance.MainCam.orthographicSize, _camSize, 0.2f);
                App.Instance.MainCam.orthographicSize = camSize;

                if (snake.HeadNode != null)
                {
                    App.Instance.MainCam.transform.localPosition = snake.HeadNode.Pos;
                }
            }
        }


        /// <summary>
        /// 根据ID获取snake对象
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public Snake GetSnakeByUID(int uid)
        {
            if (_gameSnakeDic.ContainsKey(uid))
                return _gameSnakeDic[uid];
            else
                return null;
        }

        Food GetFoodByUID(int uid)
        {
            if (_gameFoodDic.ContainsKey(uid))
                return _gameFoodDic[uid];
            else
                return null;
        }

        #region 服务端信息同步到客户端
        /// <summary>
        /// The handlers from here to SnakeRemove apply server updates to one snake; an unknown id
        /// is logged and ignored.
        /// </summary>
        public void SnakeProtect(int uid, bool protect)
        {
            var snake = App.Game.GetSnakeByUID(uid);
            if (snake == null)
            {
                Logger.Error("update snake is null  uid:" + uid);
                return;
            }
            snake.Protected = protect;
        }

        public void SnakeUpdateDir(int uid, Vector3 headPos, Vector3 headDir, Vector3 wantedDir)
        {
            var snake = App.Game.GetSnakeByUID(uid);
            if (snake == null)
            {
                Logger.Error("update snake is null  uid:" + uid);
                return;
            }
            snake.HeadPos = headPos;
            snake.HeadDir = headDir;
            snake.WantedDir = wantedDir;
        }

        public void SnakeSpeedUp(int uid, Vector3 headPos, bool spdUp)
        {
            var snake = App.Game.GetSnakeByUID(uid);
            if (snake == null)
            {
                Logger.Error("update snake is null  uid:" + uid);
                return;
            }
            snake.SpdUp = spdUp;
            snake.HeadPos = headPos;
        }

        public void SnakeLength(int uid, int length)
        {
            var snake = App.Game.GetSnakeByUID(uid);
            if (snake == null)
            {
                Logger.Error("update snake is null  uid:" + uid);
                return;
            }
            snake.Length = length;
        }

        /// <summary>
        /// A dead snake only gets its death time and stays in the dictionary until Update sees it
        /// destroyed. A snake removed for any other reason is destroyed and dropped at once. The
        /// die sound plays for the own snake in both cases.
        /// </summary>
        public void SnakeRemove(int uid, bool isDead)
        {
            var snake = GetSnakeByUID(uid);
            if (snake == null)
            {
                Logger.Error("remove snake is null  uid:" + uid);
                return;
            }

            if (isDead)
            {
                snake.DieTime = Time.realtimeSinceStartup;
            }
            else
            {
                snake.Destroy();
                _gameSnakeDic.Remove(uid);
            }

            if(_selfSnakeID == uid)
            {
                App.Audio.PlaySe("die", Constant.AUDIO_BUNDLE_NORMAL);
            }
        }



        /// <summary>
        /// Coroutine that waits the given seconds, then switches to the hall state; it runs only
        /// when started through StartCoroutine.
        /// </summary>
        System.Collections.IEnumerator WaitOut(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            App.State.Enter(EState.HALL);
        }
        #endregion


        #region food
        /// <summary>
        /// Registers a new food and files its id under the cell computed from its position. A
        /// repeated id is logged and ignored, leaving the first food in place.
        /// </summary>
        public void AddFood(FoodWrap foodWrap)
        {
            if (!_gameFoodDic.ContainsKey(foodWrap.Uid))
            {
                var food = Food.CreateFood(foodWrap);
                _gameFoodDic.Add(food.FoodID, food);

                var gridIdx = GetGridIdx(food.Pos);
                HashSet<int> foodIDs = _gridFoodRefs[gridIdx.Key, gridIdx.Value].foodIDs;
                if (!foodIDs.Contains(food.FoodID))
                {
                    foodIDs.Add(food.FoodID);
                }
                else
                {
                    Debug.LogError("###### duplicate add food in grid, id=" + foodWrap.Uid);
                }
            }
            else
            {
                Debug.LogError("###### duplicate add food, id=" + foodWrap.Uid);
            }
        }

        public Food GetFood(int foodID)
        {
            return _gameFoodDic.ContainsKey(foodID) ? _gameFoodDic[foodID] : null;
        }

        /// <summary>
        /// Hands the food to the snake that ate it, or destroys it when that snake is missing or
        /// destroyed. The food is then dropped from the dictionary and from its cell.
        /// </summary>
        public void FoodRemove(int foodUid, int snakeUid)
        {
            var food = GetFoodByUID(foodUid);
            if (food == null)
            {
                Logger.Error("###### food is null  uid:" + foodUid);
                return;
            }

            // The cell is taken from the position before the food is eaten, so it matches the cell
            // AddFood filed the id under.
            var gridIdx = GetGridIdx(food.Pos);
            var snake = GetSnakeByUID(snakeUid);
            if (snake == null || snake.IsDestroyed)
                food.Destroy();
            else
                snake.Eat(food);
            _gameFoodDic.Remove(foodUid);

            HashSet<int> foodIDs = _gridFoodRefs[gridIdx.Key, gridIdx.Value].foodIDs;
            if (foodIDs.Contains(food.FoodID))
            {
                foodIDs.Remove(food.FoodID);
            }
            else
            {
                Debug.LogError("##### nonexist foodID in grid on FoodRemove");
            }
        }

        /// <summary>
        /// 用服务端下发的食物列表刷新指定网格的食物
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="foods"></param>
        public void GridFoodAdd(int x, int y, FoodWrap[] foods)
        {
            // Makes a cell's food match the server's list: unknown foods are created, ids no
            // longer listed are destroyed, and the cell's set is swapped for the new list. A
            // created food is filed under the server's cell even when its own position maps
            // elsewhere; that mismatch is only logged.
            HashSet<int> foodIDSet = _gridFoodRefs[x, y].foodIDs;
            var newFoodIDSet = new HashSet<int>();
            for (int i = 0; i < foods.Length; i++)
            {
                // A food already tracked, in this cell or another, is kept rather than made again.
                if (!_gameFoodDic.ContainsKey(foods[i].Uid))
                {
                    Food food = Food.CreateFood(foods[i]);
                    _gameFoodDic.Add(food.FoodID, food);
                    var gridIdx = GetGridIdx(food.Pos);
                    if (gridIdx.Key != x || gridIdx.Value != y)
                    {
                        Debug.LogError("######## unequal gridIdx, svr.x=" + x + "svr.y=" + y + ", c.x=" + gridIdx.Key + ", c.y=" + gridIdx.Value + ", pos.x=" + food.Pos.x + ", pos.y="
                            + food.Pos.y);
                    }
                }

                newFoodIDSet.Add(foods[i].Uid);
            }

            // FoodRemove clears the computed cell only, so this cell may still hold a removed id.
            foreach (int foodId in foodIDSet)
            {
                if (!newFoodIDSet.Contains(foodId) && _gameFoodDic.ContainsKey(foodId))
                {
                    _gameFoodDic[foodId].Destroy();

                    _gameFoodDic.Remove(foodId);
                }
            }
            foodIDSet.Clear();
            _gridFoodRefs[x, y].foodIDs = newFoodIDSet;
        }
        #endregion

        #region buff
        /// <summary>
        /// Buff changes for a missing or destroyed snake are logged and dropped.
        /// </summary>
        public void BuffAdd(int snakeId, int buffID, float time)
        {
            var snake = GetSnakeByUID(snakeId);
            if (snake == null || snake.IsDestroyed)
            {
                Logger.Error("###### snake is null, uid=" + snakeId);
                return;
            }
            snake.AddBuff(buffID, time);
        }

        public void BuffRemove(int snakeId, int buffID)
        {
            var snake = GetSnakeByUID(snakeId);
            if (snake == null || snake.IsDestroyed)
            {
                Logger.Error("###### snake is null, uid=" + snakeId);
                return;
            }
            snake.RemoveBuff(buffID);
        }
        #endregion


        /// <summary>
        /// 获取食物网格索引
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        KeyValuePair<int, int> GetGridIdx(Vector2 pos)
        {
            // Converts world units to map units with PIXELS2UNIT, shifts by half the map so the
            // map's center falls in the middle of the grid, and divides by the cell size. With
            // PIXELS2UNIT 100, width 400 and 20-unit cells, x = -1.5 gives (-150 + 200) / 20 =
            // 2.5, cast to 2. Results are not clamped, so a point off the map gives an index
            // outside the grid.
            int x = (int)(((pos.x / Constant.PIXELS2UNIT) + (MapConf.Width / 2)) / Constant.SCENE_GRIDE_SIZE);
            int y = (int)(((pos.y / Constant.PIXELS2UNIT) + (MapConf.Height / 2)) / Constant.SCENE_GRIDE_SIZE);
            return new KeyValuePair<int, int>(x, y);
        }
    }
}
