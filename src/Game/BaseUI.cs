/*
 * Wraps one UI prefab. Load fetches it asynchronously from a language-specific bundle, and
 * OnObjLoaded instantiates it under the UI root, lets the subclass bind its widgets and translates
 * tagged texts. OnLoaded then replays whatever Active or DeActive asked for in the meantime.
 * Because _active is recorded even when no object exists yet, callers may call Active before
 * loading finishes and the screen still appears once it arrives. Active brings the screen to the
 * top and re-runs Refresh, keeping the shared dialog and error tip above it.
 */
using UnityEngine;
using Common.Res;
using UnityEngine.UI;
using Common.Log;
using System;

namespace Game
{
    public abstract class BaseUI
    {
        #region properties
        protected string _name;
        protected GameObject _obj;
        /// <summary>
        /// Requested visibility, set by Active and DeActive whether or not the object exists, and
        /// read by OnLoaded.
        /// </summary>
        protected bool _active;
        protected bool _loaded;
        public Action OnLoadedEvent;

        public GameObject Obj
        {
            get { return _obj;}
        }

        public string Name
        {
            get { return _name;}
        }

        public bool Loaded
        {
            get { return _loaded;}
        }
        #endregion
        public BaseUI(string name)
        {
            _name = name;
        }

        public bool IsActived
        {
            get {return _active;}
        }
        #region method
        public float ScreenWidth
        {
            get { return Constant.SCREEN_WIDTH; }
        }

        public float ScreenHeight
        {
            // Height in the same units as ScreenWidth, keeping the real aspect ratio: with a
            // reference width of 1000 on a 2000×1000 screen this is 1000 * 1000 / 2000 = 500.
            get { return Screen.height * Constant.SCREEN_WIDTH / Screen.width; }
        }

        protected abstract void InitCompoments();


        public virtual void Load ()
        {
            if (!_obj)
            {
                // On failure only an error is logged; _obj stays null, so a later Load tries
                // again.
                ResLoader.LoadRes<GameObject>(_name, ResPath.GetResUrl("prefabs/ui/" + App.LangTag + ".bundle"), OnObjLoaded, () => {
                    Logger.Error("cannot load ui, name=" + _name);
                });
            }
        }

        private void OnObjLoaded (GameObject obj)
        {
            // A second Load started while the first was in flight (MoneyBar opens with many
            // screens) must not make a second instance.
            if (_obj)
                return;
            _obj = GameObject.Instantiate(obj) as GameObject;
            _obj.name = _name;
            _obj.transform.SetParent(App.Instance.UIRoot.transform);
            _obj.transform.localPosition = Vector3.zero;
            _obj.transform.localScale = Vector3.one;
            // Subclass binding runs before the instance is hidden and before its texts are
            // translated.
            InitCompoments();
            _obj.SetActive(false);

            var translates = _obj.GetComponentsInChildren<TranslateRef>(true);
            for (int i = 0; i < translates.Length; i++)
            {
                var text = translates[i].GetComponent<Text>();
                // Real line breaks become the two-character sequence backslash-n before lookup, so
                // multi-line texts are looked up in that escaped form.
                text.text = LocaleMgr.Translate(text.text.Replace("\n", @"\n"), App.Language);
            }
            OnLoaded();
        }
        protected virtual void OnLoaded ()
        {
            _loaded = true;
            // Replays the last requested state, so an Active call made before loading finished
            // takes effect now.
            if (_active)
                Active();
            else
                DeActive();
            if (OnLoadedEvent != null)
                OnLoadedEvent();
        }

        public virtual void Update ()
        {
        }

        public virtual void Refresh ()
        {
           
        }

        public virtual void Active ()
        {
            _active = true;
            if (_obj)
            {
                _obj.SetActive(_active);
                // Moving to last sibling draws this screen over the others; the dialog and error
                // tip are moved after it so they stay on top.
                _obj.transform.SetAsLastSibling();
                Refresh();
                App.Instance.Dialog.transform.SetAsLastSibling();
                App.Instance.ErrorTip.transform.SetAsLastSibling();
            }
        }
        
        public virtual void DeActive ()
        {
            _active = false;
            if (_obj)
            {
                _obj.SetActive(_active);
            }
        }

        public void Unload ()
        {
            if (_obj)
            {
                GameObject.DestroyObject(_obj);
                _obj = null;
            }
        }
        #endregion
    }
}
