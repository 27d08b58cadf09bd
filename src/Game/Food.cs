/*
 * A food item placed at a scene position, whose size comes from its config or, for plain food,
 * from its resource value. The object is loaded lazily: Update requests it only the first time the
 * food is in view. Update then hides or shows it as it leaves or enters view, and animates a
 * half-second grow-in followed by a repeating pulse. OnLoaded tints the background, requests the
 * sprite and leaves the object inactive until Update shows it.
 */
using Common.Res;
using UnityEngine;

namespace Game
{
    using SceneGrid = LocalScene.SceneGrid;
    
    public class Food : Actor
    {
        private static string s_prefabBundleUrl = null;
        private static string s_spriteBundleUrl = null;
        /// <summary>
        /// Read from GlobalConfig on the first construction; -1 marks a value not yet read.
        /// </summary>
        private static float MinRadius = -1, MaxRadius = -1, MaxRes = -1;
        
        private bool _loadCalled = false;
        private bool _inView = false;
        private int _foodID;
        private int _res;
        private Vector3 _scaleOrg;
        private float _time;
        private float _createTime;
        private SceneGrid _sceneGrid;
        private FoodConfig _conf = null;
        
        /// <summary>
        /// The id must be in FoodConfig.Dic, since Conf is read right away.
        /// </summary>
        public Food(int uid, int id, Vector3 pos, int res)
        {
            if (s_prefabBundleUrl == null)
            {
                s_prefabBundleUrl = ResPath.GetResUrl("prefabs/game.bundle");
            }
            if (s_spriteBundleUrl == null)
            {
                s_spriteBundleUrl = ResPath.GetResUrl("sprites/food.bundle");
            }
            if (MinRadius < 0)
            {
                MinRadius = GlobalConfig.Dic[GlobalConfIDs.MIN_FOOD_RADIUS].Value;
            }
            if (MaxRadius < 0)
            {
                MaxRadius = GlobalConfig.Dic[GlobalConfIDs.MAX_FOOD_RADIUS].Value;
            }
            if (MaxRes < 0)
            {
                MaxRes = GlobalConfig.Dic[GlobalConfIDs.MAX_FOOD_RES].Value;
            }
            
            _foodID = uid;
            _conf = FoodConfig.Dic.ContainsKey(id) ? FoodConfig.Dic[id] : null;
            _res = res;
            Pos = pos;
            float r = this.Conf.Radius;
            if (Conf.RandBuffCount == 0)
            {
                // Plain food, with no random buffs, scales with res. With MinRadius 10, MaxRadius
                // 30 and MaxRes 100, res 50 gives r 20, and any res of 100 or more gives 30.
                // MaxRes is a float, so this is not integer division.
                r = (MaxRadius - MinRadius) * Mathf.Min(1, _res/MaxRes) + MinRadius;
            }
            // Scale is the radius over 64, so r 20 gives 0.3125. The starting scale is zero so the
            // grow-in can begin from nothing.
            float s = r / 64f;
            _scaleOrg = new Vector3(s, s, s);
            Scale = Vector3.zero;
            _createTime = Time.realtimeSinceStartup;
        }

        public int FoodID
        {
            get { return _foodID; }
        }

        public int ConfID
        {
            get { return _conf != null ? _conf.Id : 0; }
        }

        public int Res
        {
            get { return _res; }
        }

        public bool InView
        {
            get { return _inView; }
        }

        public FoodConfig Conf
        {
            get
            {
                return _conf;
            }
        }

        public SceneGrid SceneGrid
        {
            get { return _sceneGrid; }
            set { _sceneGrid = value; }
        }

        public override void LoadRes()
        {
            Load("Food", s_prefabBundleUrl);
        }

        public override void Update()
        {
            base.Update();

            if (_destroyed)
            {
                return;
            }

            // Out-of-view food is deactivated, not destroyed.
            _inView = App.Game.IsInView(Pos);
            if (!_inView)
            {
                if (Obj && Obj.activeSelf)
                {
                    Obj.SetActive(false);
                }
            }
            else
            {
                if (Obj)
                {
                    if (Obj && !Obj.activeSelf)
                    {
                        Obj.SetActive(true);
                    }

                    // Grow-in: the scale rises linearly from zero to _scaleOrg over 0.5 s, so 0.25
                    // s after creation it is half size.
                    if (Time.realtimeSinceStartup - _createTime < 0.5f)
                    {
                        this.Scale = (Time.realtimeSinceStartup - _createTime) * 2 * _scaleOrg;
                    }
                    else
                    {
                        // _time cycles through 0 to 1 and d = |_time - 0.5| lies in 0 to 0.5. The
                        // scale therefore swings between 1 and 1.375 times _scaleOrg once per
                        // second.
                        _time += Time.deltaTime;
                        if (_time > 1)
                        {
                            _time -= 1;
                        }
                        float d = _time - 0.5f;
                        if (d < 0)
                        {
                            d = -d;
                        }
                        Scale = (1 + d * 0.75f) * _scaleOrg;
                    }
                }
                
                else if (!_loadCalled)
                {
                    LoadRes();
                    // Set once the request is made, so the frames before the callback arrives do
                    // not request again.
                    _loadCalled = true;
                }
            }
        }

        protected override void OnLoaded(GameObject go)
		{
			base.OnLoaded(go);

            if (Obj)
            {
                Obj.name = "food:" + FoodID;
				SpriteRenderer bgSR = Obj.transform.GetChild(0).GetComponent<SpriteRenderer>();
                // The coloured background shows only for plain food, with alpha 228.
                bgSR.enabled = Conf.RandBuffCount == 0;
                if (bgSR.enabled)
                {
                    bgSR.color = new Color32((byte)Conf.Res_color[0],
                        (byte)Conf.Res_color[1],
                        (byte)Conf.Res_color[2],
                        228);
                }
                
				SpriteRenderer sr = Obj.GetComponent<SpriteRenderer>();
                sr.enabled = false;
                if (!string.IsNullOrEmpty(Conf.Res_name))
                {
                    ResLoader.LoadRes<Sprite>(Conf.Res_name, s_spriteBundleUrl, (sp) =>
                    {
                        if (!_destroyed && sp)
                        {
                            sr.sprite = sp;
                            sr.enabled = true;
                        }
                    });
                }
                // Left inactive; the next Update activates it if the food is in view.
                Obj.SetActive(false);
            }
        }

        public static Food CreateFood(FoodWrap foodWrap)
        {
            // The wrap position is scaled by Constant.PIXELS2UNIT into scene units.
            Vector3 pos = CmdUtils.ParseVector2Wrap(foodWrap.Pos) * Constant.PIXELS2UNIT;
            Food f = new Food(foodWrap.Uid, foodWrap.Id, pos, foodWrap.Res);
            return f;
        }
    }
}
