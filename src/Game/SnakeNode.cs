/*
 * Represents one sprite segment of a snake, a head or a body piece, built on Actor. The owning
 * snake sets its position, direction, scale and Id, then calls LoadRes once. The prefab comes from
 * a shared bundle, and the skin's sprite follows in a second asynchronous load. Update is called
 * every frame and pulses the node's Light child while speeding up. Destroy returns the object to
 * the pool and makes late load callbacks do nothing.
 */
using UnityEngine;

namespace Game
{
    public class SnakeNode : Actor
    {
        //常量
        public const string HEAD = "Head";
        public const string BODY = "Body";

        /// <summary>
        /// Resolved once, on first construction, and shared by every node.
        /// </summary>
        private static string s_prefabBundleUrl = null;

        private GameObject _parent;
        private GameObject _lightObj;
        private bool _spdUp;
        private int _id;
        private SkinConfig _skinConf;
        private SnakeNodeType _type;

        /// <summary>
        /// 创建一个节点，并指定父对象
        /// </summary>
        /// <param name="type">蛇节点类型</param>
        /// <param name="skinID">蛇的皮肤ID</param>
        public SnakeNode(GameObject parent, SnakeNodeType type, int skinID)
        {
            if(s_prefabBundleUrl == null)
            {
                s_prefabBundleUrl = Common.Res.ResPath.GetResUrl("prefabs/game.bundle");
            }
            _parent = parent;
            _type = type;
            // An unknown skin id leaves _skinConf null, and the node then uses the prefab's own
            // sprite in white.
            _skinConf = SkinConfig.Dic.ContainsKey(skinID) ? SkinConfig.Dic[skinID] : null;
        }

        public bool SpdUp
        {
            get { return _spdUp; }
            set { _spdUp = value; }
        }

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                if (Obj)
                {
                    // Negative Id as the sorting order draws the head (Id 0) on top and each later
                    // body node under the one before it.
                    Obj.GetComponent<SpriteRenderer>().sortingOrder = -_id;
                }
            }
        }
        public SnakeNodeType Type
        {
            get
            {
                return _type;
            }
        }
        public bool IsHead
        {
            get
            {
                return _type == SnakeNodeType.Head;
            }
        }
        public GameObject Parent
        {
            get
            {
                return _parent;
            }
        }

        public override void LoadRes()
        {
            var nameInBundle = (Type == SnakeNodeType.Head) ? HEAD : BODY;
            Load(nameInBundle, s_prefabBundleUrl);
        }

        public override void Update()
        {
            base.Update();

            if (_lightObj)
            {
                var spriteRender = _lightObj.GetComponent<SpriteRenderer>();
                if (_spdUp)
                {
                    if (!spriteRender.enabled)
                    {
                        spriteRender.enabled = true;
                    }

                    // The fractional second times 4 is subtracted from a per-node phase of (Id %
                    // 10)/10, then lifted by whole steps into 0..1. For example, Id 3 at .5
                    // seconds gives 0.3 - 2 = -1.7, which becomes 0.3, an alpha of 0.12. The phase
                    // shift makes the glow ripple along the body, and alpha never exceeds 0.4.
                    float time = (Time.realtimeSinceStartup - Mathf.Floor(Time.realtimeSinceStartup)) * 4;
                    time = (Id % 10) / 10f - time;
                    for (; time < 0; ++time) { }

                    if (_skinConf != null)
                    {
                        spriteRender.color = new Color32((byte)_skinConf.SpdUpColor[0], (byte)_skinConf.SpdUpColor[1], (byte)_skinConf.SpdUpColor[2], (byte)(time * 0.4f * 256));
                    }
                    else
                    {
                        spriteRender.color = new Color(1, 1, 1, time * 0.4f);
                    }
                }
                else
                {
                    if (spriteRender.enabled)
                    {
                        spriteRender.enabled = false;
                    }
                }
            }
        }

        protected override void OnLoaded(GameObject obj)
        {
            // A node destroyed before its prefab arrived creates no object.
            if (!_destroyed)
            {
                _obj = Common.Res.ResPool.Instantiate(obj);
                _obj.layer = Parent.layer;
                _obj.transform.SetParent(Parent.transform);
                _lightObj = _obj.transform.FindChild("Light").gameObject;
                // The object stays hidden until its skin sprite arrives; a skin the tables lack
                // shows the prefab's own image in white at once.
                _obj.SetActive(_skinConf == null);

                var sr = _obj.GetComponent<SpriteRenderer>();
                sr.sortingOrder = -_id;
                sr.color = Color.white;
                if (_skinConf != null)
                {
                    string spriteName = _skinConf.Head;
                    if (Type == SnakeNodeType.Body)
                    {
                        // Body Id k uses Body[k-1] until LoopIdx; after that, it cycles through
                        // the entries from LoopIdx to the end. With 5 entries and LoopIdx 2, Ids 1
                        // to 5 use entries 0 to 4, and Id 6 wraps to entry 2.
                        if (Id - 1 < _skinConf.LoopIdx)
                        {
                            spriteName = _skinConf.Body[Id - 1];
                        }
                        else
                        {
                            spriteName = _skinConf.Body[(Id - 1 - _skinConf.LoopIdx) % (_skinConf.Body.Length - _skinConf.LoopIdx) + _skinConf.LoopIdx];
                        }
                    }

                    Common.Res.ResLoader.LoadRes<Sprite>(spriteName, Common.Res.ResPath.GetResUrl("sprites/snake/" + _skinConf.Bundle), (sp) =>
                    {
                        // The sprite load can finish after Destroy, so the flag is checked again
                        // here.
                        if (!_destroyed && sp)
                        {
                            var sr1 = _obj.GetComponent<SpriteRenderer>();
                            sr1.sprite = sp;

                            _obj.SetActive(true);
                        }
                    }, null);
                }
                else
                {
                    // A pooled object may still hold the sprite of the skin it last wore.
                    sr.sprite = obj.GetComponent<SpriteRenderer>().sprite;
                }
                
                // Assigning each stored transform value to itself again runs the setters now that
                // an object exists, so values set before the load take effect.
                this.Scale = this.Scale;
                this.Pos = this.Pos;
                this.Rot = this.Rot;
            }
        }

        public override void Destroy()
        {
            if (_obj)
            {
                Common.Res.ResPool.Destroy(_obj);
            }
            // Marks the node destroyed even when no object was loaded yet, so a pending OnLoaded
            // or sprite callback does nothing.
            _destroyed = true;
        }
    }
}
