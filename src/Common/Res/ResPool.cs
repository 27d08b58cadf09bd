/*
 * Pools clones of source GameObjects on one lazily created ResPool object that persists across
 * scenes. Instantiate groups idle clones by the source object's instance ID and reuses the most
 * recently returned clone, or makes a new one. Destroy returns a clone it handed out by
 * deactivating it and parenting it under the pool, and destroys any other object. _poolUsedDic
 * links each handed-out clone back to its source's list, so objects must come back through Destroy
 * here to be reused.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Common.Res
{
    class ResPoolObj
    {
        /// <summary>
        /// Instance ID of the source object: the key of the idle list this clone returns to.
        /// </summary>
        private int _instID;
        /// <summary>
        /// Set to realtimeSinceStartup at creation; the settable property lets callers change it.
        /// </summary>
        private float _lastTime;
        private GameObject _obj;

        public ResPoolObj(int srcInstID, GameObject obj)
        {
            _instID = srcInstID;
            _obj = obj;
            _lastTime = Time.realtimeSinceStartup;
        }

        public int InstID
        {
            get { return _instID; }
        }

        public float LastTime
        {
            get { return _lastTime; }
            set { _lastTime = value; }
        }

        public GameObject Obj
        {
            get { return _obj; }
        }
    }

    public class ResPool : MonoBehaviour
    {
        /// <summary>
        /// Idle clones per source ID; Destroy appends at the tail and Instantiate takes from it.
        /// </summary>
        private Dictionary<int, LinkedList<ResPoolObj>> _poolDic = new Dictionary<int, LinkedList<ResPoolObj>>();
        /// <summary>
        /// Handed-out clones keyed by each clone's own instance ID; each clone appears at most
        /// once.
        /// </summary>
        private Dictionary<int, ResPoolObj> _poolUsedDic = new Dictionary<int, ResPoolObj>();

        static private ResPool _instance = null;
        static private ResPool Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject();
                    MonoBehaviour.DontDestroyOnLoad(go);
                    go.name = "ResPool";
                    _instance = go.AddComponent<ResPool>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Passing a clone instead of the original starts a separate pool keyed by that clone's ID.
        /// A reused clone keeps the pool object as parent, because only SetActive(true) is applied
        /// to it.
        /// </summary>
        static public GameObject Instantiate(GameObject obj)
        {   
            int key = obj.GetInstanceID();
            if (!Instance._poolDic.ContainsKey(key))
            {
                Instance._poolDic.Add(key, new LinkedList<ResPoolObj>());
            }

            ResPoolObj poolObj = null;
            var nodeList = Instance._poolDic[key];
            // Taking from the tail, where Destroy appends, reuses the latest returned clone first.
            if (nodeList.Count > 0)
            {
                poolObj = nodeList.Last.Value;
                nodeList.RemoveLast();
            }
            else
            {
                var node = GameObject.Instantiate(obj) as GameObject;
                // New clones survive scene loads, like the pool itself.
                GameObject.DontDestroyOnLoad(node);
                poolObj = new ResPoolObj(key, node);
            }

            // Add throws if this clone is already registered as in use.
            Instance._poolUsedDic.Add(poolObj.Obj.GetInstanceID(), poolObj);
            poolObj.Obj.SetActive(true);
            return poolObj.Obj;
        }

        static public void Destroy(GameObject obj)
        {
            int key = obj.GetInstanceID();
            // Only clones handed out by Instantiate and not yet returned are pooled; any other
            // object is destroyed.
            if (Instance._poolUsedDic.ContainsKey(key))
            {
                var poolObj = Instance._poolUsedDic[key];
                Instance._poolUsedDic.Remove(key);
                obj.SetActive(false);
                // _instance is already set by the Instance access above.
                obj.transform.parent = _instance.transform;
                var nodeList = Instance._poolDic[poolObj.InstID];
                nodeList.AddLast(poolObj);
            }
            else
            {
                GameObject.Destroy(obj);
            }
        }

        /// <summary>
        /// Destroys idle clones only. Clones still in use are forgotten, so a later Destroy on one
        /// of them destroys it outright instead of pooling it.
        /// </summary>
        static public void ClearPool()
        {
            Instance._poolUsedDic.Clear();
            foreach (var pair in Instance._poolDic)
            {
                for (var node = pair.Value.First; node != null; node = node.Next)
                {
                    GameObject.Destroy(node.Value.Obj);
                }
                pair.Value.Clear();
            }
            Instance._poolDic.Clear();
        }
    }
}
