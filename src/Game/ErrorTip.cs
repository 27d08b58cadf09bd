/*
 * Shows stacked error messages that fade out. Show clones the hidden Template under the same
 * parent, names the clone with a running counter and records it in a list. Update fades each
 * entry's text and background alpha and restacks the entries, so the newest sits at y 0 and older
 * ones rise 40 units apart. Init must run before the first Show so the template itself stays
 * hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Game
{
    public class ErrorTip : MonoBehaviour
    {
        public GameObject Template;

        List<ErrorTipChild> ErrorTipList = new List<ErrorTipChild>();
        int tipNumber = 1;
        public void Init()
        {
            Template.SetActive(false);
        }
        public void Show(string desc)
        {
            GameObject g = (GameObject)Instantiate(Template, Vector3.zero, Quaternion.identity);
            g.transform.localScale = new Vector3(0.015625f, 0.015625f, 0.015625f);
            g.transform.SetParent(Template.transform.parent);
            g.name = "ErrorTip" + tipNumber;
            tipNumber++;
            ErrorTipChild t = new ErrorTipChild();
            t.GetValue(g);
            ErrorTipList.Add(t);
            t._text.text = desc;
            transform.SetAsLastSibling();
        }
        public void Update()
        {
            for (int i = 0; i < ErrorTipList.Count; i++)
            {
                if (ErrorTipList[i].game)
                {
                    // Alpha falls by deltaTime/8 each frame, so a tip fades from 1 to below 0 in
                    // about eight seconds.
                    ErrorTipList[i].alpha -= Time.deltaTime / 8;//透明度
                    ErrorTipList[i]._text.color = new Color(0, 0, 0, ErrorTipList[i].alpha);
                    ErrorTipList[i]._bord.color = new Color(1, 1, 1, ErrorTipList[i].alpha * 0.8f);
                    // Positions count back from the end of the list: with three tips, index 0 sits
                    // at y 80 and index 2 at y 0.
                    ErrorTipList[i].game.transform.localPosition = new Vector3(0, (ErrorTipList.Count - i - 1) * 40, 0);
                    if (ErrorTipList[i].alpha < 0)
                    {
                        Debug.Log("gameobject.name:" + gameObject.name);
                        // The object is destroyed after a two-second delay, while its entry leaves
                        // the list at once.
                        Destroy(ErrorTipList[i].game, 2);
                        ErrorTipList.Remove(ErrorTipList[i]);
                    }

                }
            }
        }
    }
    public class ErrorTipChild
    {
        public GameObject game;
        public Image _bord;
        public Text _text;
        public float alpha = 1.0f;

        public void GetValue(GameObject tem)
        {
            game = tem;
            _bord = game.GetComponent<Image>();
            _text = game.transform.FindChild("Text").gameObject.GetComponent<Text>();
            game.SetActive(true);
        }
    }
}
