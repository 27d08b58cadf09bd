/*
 * A reusable modal box that shows a message with either a single OK button or a Yes/No pair. Init
 * must run first: it caches the text and the three buttons by child name and writes their captions
 * for the current App.LangTag. Each Show call brings the box to the front, blanks it, and starts a
 * scale-in tween. When that tween completes, it sets the text, the visible buttons and fresh click
 * listeners. HideDlg runs the reverse tween and deactivates the object when the tween ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Game
{
    public class Dialog : MonoBehaviour
    {


        private Text _textDesc;
        private Button _btnOK;
        private Button _btnYes;
        private Button _btnNo;

        /// <summary>
        /// The children Text, BtnOK, BtnYes and BtnNo must exist under this transform, and each
        /// button needs its own child named Text for the caption that setText writes.
        /// </summary>
        public void Init()
        {
            _textDesc = transform.FindChild("Text").gameObject.GetComponent<Text>();
            _btnOK = transform.FindChild("BtnOK").gameObject.GetComponent<Button>();
            _btnYes = transform.FindChild("BtnYes").gameObject.GetComponent<Button>();
            _btnNo = transform.FindChild("BtnNo").gameObject.GetComponent<Button>();
            setText();
        }

        /// <summary>
        /// Any tag other than zh or tw, including en, falls back to the English captions. zh and tw
        /// share the OK and Cancel captions and differ only in the character form of the confirm
        /// caption.
        /// </summary>
        void setText()
        {
            switch (App.LangTag)
            {
                case "zh":

                    _btnOK.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "好的";
                    _btnNo.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "取消";
                    _btnYes.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "确认";
                    break;
                case "tw":
                    _btnOK.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "好的";
                    _btnNo.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "取消";
                    _btnYes.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "確認";
                    break;
                default:
                    _btnOK.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "OK";
                    _btnNo.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "Cancel";
                    _btnYes.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "Yes";
                    break;

            }
        }

        /// <summary>
        /// The object is deactivated only in the callback that runs when the close tween ends, so
        /// it stays visible while it shrinks.
        /// </summary>
        public void HideDlg()
        {
            GameTools.TweenScale(gameObject, false, (go) =>
            {
                gameObject.SetActive(false);
            }, false);
        }

        /// <summary>
        /// The text, buttons and handlers are applied only after the open tween finishes, so the box
        /// appears empty while it scales in. With deActiveOnOK false the caller must hide it.
        /// </summary>
        public void ShowOK(string desc, Action onOK = null, bool deActiveOnOK = true)
        {

            gameObject.SetActive(true);
            // SetAsLastSibling draws the box above the other children of the same parent.
            gameObject.transform.SetAsLastSibling();
            _textDesc.text = string.Empty;
            // The buttons of an earlier prompt stay hidden while this one scales in.
            _btnOK.gameObject.SetActive(false);
            _btnYes.gameObject.SetActive(false);
            _btnNo.gameObject.SetActive(false);
            GameTools.TweenScale(gameObject, true, (go) =>
            {
                _textDesc.text = desc;
                _btnOK.gameObject.SetActive(true);
                _btnYes.gameObject.SetActive(false);
                _btnNo.gameObject.SetActive(false);

                // The same button is reused across prompts, so its listeners are cleared before
                // adding; otherwise callbacks from earlier prompts would fire too.
                _btnOK.onClick.RemoveAllListeners();
                _btnOK.onClick.AddListener(() =>
                {
                    if (onOK != null)
                    {
                        onOK();
                    }

                    if (deActiveOnOK)
                    {
                        HideDlg();
                    }
                });
            }, false);
        }

        /// <summary>
        /// No always hides the box after its callback. Yes hides it only when deActiveOnYes is
        /// true, and a null onYes just skips the callback.
        /// </summary>
        public void ShowYesNo(string desc, Action onYes, Action onNo = null, bool deActiveOnYes = true)
        {

            gameObject.SetActive(true);
            gameObject.transform.SetAsLastSibling();
            _textDesc.text = string.Empty;
            // The buttons of an earlier prompt stay hidden while this one scales in.
            _btnOK.gameObject.SetActive(false);
            _btnYes.gameObject.SetActive(false);
            _btnNo.gameObject.SetActive(false);
            GameTools.TweenScale(gameObject, true, (go) =>
            {
                _textDesc.text = desc;
                _btnOK.gameObject.SetActive(false);
                _btnYes.gameObject.SetActive(true);
                _btnNo.gameObject.SetActive(true);

                _btnYes.onClick.RemoveAllListeners();
                _btnYes.onClick.AddListener(() =>
                {
                    if (onYes != null)
                    {
                        onYes();
                    }

                    if (deActiveOnYes)
                    {
                        HideDlg();
                    }
                });

                _btnNo.onClick.RemoveAllListeners();
                _btnNo.onClick.AddListener(() =>
                {
                    if (onNo != null)
                    {
                        onNo();
                    }
                    HideDlg();
                });
            }, false);
        }

    }
}
