/*
 * Shows pop-up reward and notice tips that float upward and vanish. Init hides the template and
 * loads six sprites from the common bundle, setting each field in a load callback. Show clones the
 * inactive template and fills in the text. For diamond, coin or score tips it also sets an icon
 * and a plus image, then queues the clone while it is still inactive. Update releases at most one
 * queued tip per period, tweens it 150 units up over 1.5 seconds and destroys it when the tween
 * ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameTip : MonoBehaviour {
    public GameObject Template;

    private Queue tipsQueue = new Queue();

    /// <summary>
    /// The type chooses the icon pair and the text colour; NO shows no icon and moves the text 80
    /// units to the right.
    /// </summary>
    public enum GameTipType:short
    {
        NO=0,
        DIAMOND=1,
        COIN=2,
        SCORE=3
    }

    const float delayTime = 0.2f;
    private float delay;

    Sprite _diamond;
    Sprite _coin;
    Sprite _score;
    Sprite _diamondPlus;
    Sprite _coinPlus;
    Sprite _scorePlus;

    public void Init()
    {
        Template.SetActive(false);
        
        Common.Res.ResLoader.LoadRes<Sprite>("Diamond", Common.Res.ResPath.GetResUrl("sprites/ui/common.bundle"), (sp) => { _diamond = sp; });
        Common.Res.ResLoader.LoadRes<Sprite>("Coin", Common.Res.ResPath.GetResUrl("sprites/ui/common.bundle"), (sp) => { _coin = sp; });
        Common.Res.ResLoader.LoadRes<Sprite>("ExpCandy", Common.Res.ResPath.GetResUrl("sprites/ui/common.bundle"), (sp) => { _score = sp; });
        Common.Res.ResLoader.LoadRes<Sprite>("Add1", Common.Res.ResPath.GetResUrl("sprites/ui/common.bundle"), (sp) => { _diamondPlus = sp; });
        Common.Res.ResLoader.LoadRes<Sprite>("Add2", Common.Res.ResPath.GetResUrl("sprites/ui/common.bundle"), (sp) => { _coinPlus = sp; });
        Common.Res.ResLoader.LoadRes<Sprite>("Add3", Common.Res.ResPath.GetResUrl("sprites/ui/common.bundle"), (sp) => { _scorePlus = sp; });

    }

    public void Show(string desc, GameTipType type = GameTipType.NO)
    {
        GameObject g = Instantiate(Template);
        g.transform.localScale = new Vector3(0.015625f, 0.015625f, 0.015625f);
        g.transform.SetParent(Template.transform.parent);

        Text _text = g.transform.FindChild("Text").GetComponent<Text>();
        Image _icon = g.transform.FindChild("Icon").GetComponent<Image>();
        Image _plus = g.transform.FindChild("Plus").GetComponent<Image>();

        _text.text = desc;
        _text.gameObject.SetActive(true);
        switch(type)
        {
            case GameTipType.NO:
                // Only this case moves the text; the icon cases keep the template's text position.
                _text.gameObject.transform.localPosition = new Vector3(80, 0);
                _text.color = new Color32(243, 94, 145, 255);
                break;
            case GameTipType.DIAMOND:
                _icon.sprite = _diamond;
                _plus.sprite = _diamondPlus;
                _icon.gameObject.SetActive(true);
                _plus.gameObject.SetActive(true);
                _text.color = new Color32(243, 94, 145, 255);
                break;
            case GameTipType.COIN:
                _icon.sprite = _coin;
                _plus.sprite = _coinPlus;
                _icon.gameObject.SetActive(true);
                _plus.gameObject.SetActive(true);
                _text.color = new Color32(240, 248, 4, 255);
                break;
            case GameTipType.SCORE:
                _icon.sprite = _score;
                _plus.sprite = _scorePlus;
                _icon.gameObject.SetActive(true);
                _plus.gameObject.SetActive(true);
                _text.color = new Color32(59, 188, 248, 255);
                break;
        }

        tipsQueue.Enqueue(g);
        transform.SetAsLastSibling();
    }

    void Update()
    {
        // delay resets every delayTime seconds whether or not anything is queued, so a new tip
        // waits up to 0.2 seconds and queued tips leave one per period.
        if (delay >= delayTime)
        {
            if (tipsQueue.Count > 0)
            {
                GameObject g = (GameObject)tipsQueue.Dequeue();
                g.SetActive(true);
                // The target is computed from the tip's current local position, so each tip rises
                // 150 units from wherever the template placed it.
                Game.GameTools.TweenMoveTo(g, new Vector3(g.transform.localPosition.x, g.transform.localPosition.y + 150, g.transform.localPosition.z), 1.5f, (gobj) =>
                {
                    Destroy(gobj);
                });
            }
            delay = 0;
        }

        delay += Time.deltaTime;
    }
}
