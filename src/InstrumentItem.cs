/*
 * One selectable entry in an instrument list. SetUI finds the child widgets and must run before
 * the other methods; SetValue fills title, count badge and icon; SetCheck keeps the selection flag
 * matching the Select image.
 */
using Common.Res;
using Game;
using UnityEngine;
using UnityEngine.UI;

public class InstrumentItem:MonoBehaviour
{
    Text instrumentTitleTxt;
    Text instrumentCountTxt;
    GameObject countObj;
    Image instrumentHeadImg;
    int id;

    private Image selectImg;
    private bool _select;

    

    public void SetUI()
    {
        countObj = this.transform.FindChild("Count").gameObject;
        instrumentTitleTxt = this.transform.FindChild("name").GetComponent<Text>();
        instrumentHeadImg = this.transform.FindChild("head").GetComponent<Image>();
        instrumentCountTxt = this.transform.FindChild("Count/Text").GetComponent<Text>();
        selectImg = this.transform.FindChild("Select").GetComponent<Image>();
    }

    public void SetCheck(bool b)
    {
        _select = b;
        selectImg.gameObject.SetActive(b);
    }

    public bool GetCheck()
    {
        return _select;
    }


    public void SetValue(int ins_id,string title, int count = 0)
    {
        id = ins_id;
        // A count of 0 hides the badge instead of showing 0; the icon sprite name is Prop plus the
        // id, e.g. Prop7.
        if (count == 0)
        {
            countObj.SetActive(false);
        }
        else
        {
            countObj.SetActive(true);
            instrumentCountTxt.text = string.Empty + count;
        }
        
        instrumentTitleTxt.text = title;

        ResLoader.LoadRes<Sprite>("Prop" + ins_id, ResPath.GetResUrl("sprites/ui/store.bundle"), delegate (Sprite sp)
        {
            instrumentHeadImg.sprite = sp;
            instrumentHeadImg.SetNativeSize();
        });
    }


}
