/*
 * Base for scene objects that keep their position, scale and rotation in fields and mirror them
 * onto a GameObject once one exists. Subclasses call Load with a resource name and bundle, and the
 * loader's callback reaches OnLoaded, which instantiates the object under the game root and
 * applies the cached transform. Destroy sets the destroyed flag before releasing the object.
 * OnLoaded checks that flag, so a load answered after Destroy creates nothing.
 */
using Common.Res;
using UnityEngine;

namespace Game
{
	public abstract class Actor
	{
        protected GameObject _obj;
        protected bool _destroyed = false;
        protected Vector3 _pos;
        protected Vector3 _scale;
        protected Vector3 _dir;
		protected Quaternion _rot = Quaternion.identity;

        public GameObject Obj
        {
            get { return _obj; }
        }
        
        public bool IsDestroyed
        {
            get { return _destroyed; }
        }
        
        public virtual Vector3 Pos
        {
            get { return _pos; }
            set
            {
                // The value is stored even while no object exists, and OnLoaded applies it once
                // the object is created.
                _pos = value;
                if (Obj)
                {
                    Obj.transform.localPosition = Pos;
                }
            }
        }
        
        public virtual Vector3 Scale
        {
            get { return _scale; }
            set
            {
                _scale = value;
                if (Obj)
                {
                    Obj.transform.localScale = _scale;
                }
            }
        }
        
        public Vector3 Dir
        {
            get { return _dir; }
            set
            {
                if (_dir != value)
                {
                    _dir = value;
                    // The heading is the angle about z from Atan2(y, x) in degrees, so dir (0, 1)
                    // gives 90. It is only recomputed when the vector changes, so assigning the
                    // same direction again leaves the transform untouched.
                    Rot = Quaternion.Euler(Vector3.forward * Mathf.Atan2(_dir.y, _dir.x) * Mathf.Rad2Deg);
                }
            }
        }
        
        public virtual Quaternion Rot
        {
            get { return _rot; }
            set
            {
                _rot = value;
                if (Obj)
                {
                    _obj.transform.localRotation = _rot;
                    // The transform gets an extra 90 degrees on top of the stored _rot, and _rot
                    // itself stays without that offset. A 90 degree heading therefore shows as 180
                    // on the object.
                    _obj.transform.Rotate(Vector3.forward, 90f);
                }
            }
        }
        
        public abstract void LoadRes();
        
        protected void Load(string resName, string bundlePath)
        {
            // A load is requested only while no object exists.
            if (!_obj)
            {
                ResLoader.LoadRes<GameObject>(resName, bundlePath, OnLoaded);
            }
        }
        
        protected virtual void OnLoaded(GameObject obj)
        {
            if (!_destroyed)
            {
                _obj = ResPool.Instantiate(obj);
                _obj.transform.SetParent(App.Instance.GameRoot.transform);
                _obj.transform.localPosition = Pos;
                _obj.transform.localRotation = Rot;
                _obj.transform.localScale = Scale;
            }
        }
        
        public virtual void Destroy()
        {
            _destroyed = true;
            if (_obj)
            {
                ResPool.Destroy(_obj);
                _obj = null;
            }
        }
        
        public virtual void Update()
        {
        }
        
        public virtual void LateUpdate()
        {
        }
    }
}
