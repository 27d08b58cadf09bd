/*
 * A timed effect attached to a snake, shown as an icon with a shrinking time bar under the snake's
 * object. The first Buff built creates an inactive template holding a sprite and a child bar
 * sprite. Each instance clones that template in LoadRes, then fills the icon and bar sprites
 * through loader callbacks. Update counts the remaining time down, makes the icon pulse during the
 * last five seconds and resizes the bar.
 */
using System;
using Common.Res;
using UnityEngine;

namespace Game
{
    public class BuffType
    {
        public const int SPD_ADD = 1;  // 速度
        public const int LEN_ADD = 2;  // 长度
        public const int EAT_RNG = 3;  // 吃东西范围
        public const int ROT_PCT = 4;  // 转身角速度加成百分比，单位度
        public const int SPD_PCT = 5;  // 速度加成百分比
        public const int CHAOS = 6;    // 混乱
    } 
    
    public class Buff : Actor
    {
        private static GameObject s_obj = null;
        private string s_spriteBundleUrl = null;

        private int _id;
        private float _time;
        private Snake _owner;
        private BuffConfig _conf = null;
        private SpriteRenderer _barSR;

        /// <summary>
        /// The snake's Obj must already exist because LoadRes parents to it. The id must also be in
        /// BuffConfig.Dic, since LoadRes reads Conf.Icon.
        /// </summary>
        public Buff(Snake snake, int id, float time)
        {
            if (!s_obj)
            {
                s_obj = new GameObject();
                s_obj.name = "EmptyBuff";
                s_obj.AddComponent<SpriteRenderer>();
                s_obj.transform.SetParent(App.Instance.GameRoot.transform);
                s_obj.SetActive(false);

                GameObject barGO = new GameObject();
                barGO.transform.SetParent(s_obj.transform);
                barGO.name = "TimeBar";
                barGO.AddComponent<SpriteRenderer>();
            }
            if (s_spriteBundleUrl == null)
            {
                s_spriteBundleUrl = ResPath.GetResUrl("sprites/food.bundle");
            }

            _id = id;
            _time = time;
            _conf = BuffConfig.Dic.ContainsKey(_id) ? BuffConfig.Dic[_id] : null;
            _owner = snake;
            LoadRes();
        }
        
        public int ID
        {
            get { return _id; }
        }

        public float Time
        {
            get { return _time; }
            set { _time = value; }
        }

        public BuffConfig Conf
        {
            get { return _conf; }
        }
        
        public override void LoadRes()
        {
            _obj = ResPool.Instantiate(s_obj);
            _obj.transform.SetParent(_owner.Obj.transform);
            _barSR = _obj.transform.GetChild(0).GetComponent<SpriteRenderer>();
            SpriteRenderer sr = _obj.GetComponent<SpriteRenderer>();

            // The icon stays hidden until its sprite arrives. The sprite name is the config icon,
            // an underscore and the language tag, and a buff destroyed before the callback never
            // shows it.
            sr.enabled = false;
            // load sprite
            ResLoader.LoadRes<Sprite>(Conf.Icon + "_" + App.LangTag, s_spriteBundleUrl, sp =>
            {
                if (sp && !_destroyed)
                {
                    sr.sprite = sp;
                    sr.color = Color.white;
                    sr.enabled = true;
                }
            });
            ResLoader.LoadRes<Sprite>("blank2", ResPath.GetResUrl("sprites/ui/common.bundle"), sp =>
            {
                if (sp)
                {
                    _barSR.sprite = sp;
                }
            });
        }
        public override void Update()
        {
            base.Update();

            _time -= UnityEngine.Time.smoothDeltaTime;
            if (_obj && _time < 5)
            {
                // Alpha pulse: d is the distance of the fractional second from 0.5, so it lies in
                // 0 to 0.5, and a = d*1.6+0.2 runs from 0.2 to 1.0. A fraction of 0 gives full
                // opacity, and a fraction of 0.5 gives 0.2.
                float d = UnityEngine.Time.realtimeSinceStartup - Mathf.Floor(UnityEngine.Time.realtimeSinceStartup);
                d -= 0.5f;
                if (d < 0)
                {
                    d = -d;
                }
                float a = d * 1.6f + 0.2f;
                SpriteRenderer sr = _obj.GetComponent<SpriteRenderer>();
                sr.color = new Color(1, 1, 1, a);
            }

            // Bar fill is capped at 1 for 16 or more seconds. A time of 8 gives p 0.5, a bar
            // x-scale of 8 and an x offset of -0.15, so the bar shortens and its centre moves left
            // as time runs out.
            float p = Math.Min(1, _time/16f);

            _barSR.transform.localScale = new Vector3(p * 16, 1, 1);
            _barSR.transform.localPosition = new Vector3(-0.3f + p * 0.3f, -0.2f, 0);
        }
    }
}
