/*
 * Controls a loading frame that has a logo, a background, a version label, tip text, a GovTexts
 * object and a progress bar. Init looks up every child by path, enables only the logo image that
 * matches App.LangTag, and shows GovTexts only when ExportSetting.Location is China. SetProgress
 * uses the cached bar parts without null checks, so Init must run before it. The Show and Set
 * helpers test their target first, so calling them before Init does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Game
{
    public class LoadingFrame : MonoBehaviour
    {
        Transform _loadingBar;
        Transform _logo;
        Transform _bg;

        Image _imgLogo;
        Image _imgLogoTw;
        Image _imgLogoEn;


        Transform _fgBar;
        GameObject _loadHead;
        GameObject _loadBody;

        Text _version;

        Text _loadingTip;

        GameObject _govTexts;

        List<GameObject> _loadBodys = new List<GameObject>();

        public void Init()
        {
            _loadingBar = transform.FindChild("LoadingBar");
            _loadingTip = _loadingBar.FindChild("LabTip").gameObject.GetComponent<Text>();
            _fgBar = _loadingBar.FindChild("FgBar");
            _loadHead = _fgBar.FindChild("Head").gameObject;
            _loadBody = _fgBar.FindChild("Body").gameObject;

            _govTexts = transform.FindChild("GovTexts").gameObject;

            _logo = transform.FindChild("Logo");

            _imgLogo = transform.FindChild("Logo/Image").GetComponent<Image>();
            _imgLogoTw = transform.FindChild("Logo/ImageTw").GetComponent<Image>();
            _imgLogoEn = transform.FindChild("Logo/ImageEn").GetComponent<Image>();

            _bg = transform.FindChild("BG");
            _version = transform.FindChild("LabVersion").gameObject.GetComponent<Text>();
            _loadingTip.text = Constant.LOADING_TIP;

            // A tag other than zh, tw or en leaves all three logo images disabled.
            _imgLogo.enabled = App.LangTag == "zh";
            _imgLogoTw.enabled = App.LangTag == "tw";
            _imgLogoEn.enabled = App.LangTag == "en";

            ShowGovText(ExportSetting.Location == LocationEnum.China);

        }
        public void SetTip(string txt)
        {
            if (_loadingTip)
            {
                _loadingTip.text = txt;
            }
        }

        public void ShowGovText(bool show)
        {
            if (_govTexts)
            {
                _govTexts.SetActive(show);

            }
        }

        public void ShowBG(bool show)
        {
            if (_bg)
            {
                _bg.gameObject.SetActive(show);

            }
        }
        public void ShowLogo(bool show)
        {
            if (_logo)
            {
                _logo.gameObject.SetActive(show);

            }
        }

        public void ShowVersion(bool show)
        {
            if (_version)
            {
                _version.gameObject.SetActive(show);
            }
        }

        public void SetVersion(string ver)
        {
            if (_version)
            {
                _version.text = ver;
            }
        }

        public void ShowLoadingBar(bool show)
        {
            if (_loadingBar)
            {

                _loadingBar.gameObject.SetActive(show);
            }
        }


        /// <summary>
        /// Amount is capped at 1 but has no lower limit. The head grows from scale 1 to 1.3 and
        /// moves up to x 512, and body segments 12*scale wide fill the space behind it. At 0.5:
        /// scale is 1.15, x is 256, and count is (int)(256/13.8) = 18 segments, each placed at x =
        /// 256*i/18. A negative amount gives no segments.
        /// </summary>
        public void SetProgress(float amount)
        {

            amount = Mathf.Min(1, amount);
            float scale = 1F + 0.3F * amount;
            float x = 512F * amount;

            _loadHead.transform.localScale = Vector3.one * scale;
            _loadHead.transform.localPosition = new Vector3(x, 0, 0);

            int count = (int)(x / (12F * scale));

            int i = 0;
            for (; i < count; i++)
            {
                GameObject go;
                if (i < _loadBodys.Count)
                {
                    go = _loadBodys[i];
                }
                else
                {
                    // Segments are pooled in _loadBodys, and a new one is cloned from the Body
                    // template only when count goes beyond what was made before.
                    go = Instantiate<GameObject>(_loadBody);
                    go.transform.SetParent(_loadBody.transform.parent);
                    _loadBodys.Add(go);
                }
                go.transform.localScale = Vector3.one * scale;
                go.transform.localPosition = new Vector3(x * i / count, 0, 0);

                // Each segment is moved to the end in order and the head is moved last, so the
                // head draws above every segment.
                go.transform.SetAsLastSibling();
            }

            _loadHead.transform.SetAsLastSibling();

            // When progress shrinks, the surplus segments are destroyed, so the pool holds only
            // the segments drawn in this call.
            if (i < _loadBodys.Count)
            {
                for (int j = i; j < _loadBodys.Count; j++)
                {
                    Destroy(_loadBodys[j]);
                }
                _loadBodys.RemoveRange(i, _loadBodys.Count - i);
            }
        }
    }
}
