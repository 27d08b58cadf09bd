/*
 * Fills a shop entry for one instrument from plain values: title, description with the cool time
 * appended in red, a currency icon chosen by buy type, an optional count badge, the Prop-plus-id
 * icon, and the price.
 */
using Common.Res;
using Game;
using UnityEngine;
using UnityEngine.UI;

public class InstrumentTempRef : MonoBehaviour
{
    private int ins_id;
    public Button InstrumentBuyBtn;
    public Text InstrumentContentTxt;
    public Text InstrumentTitleTxt;
    public Text InstrumentCountTxt;
    public GameObject countObj;
    public Image Head_Img;
    public Image Icon_Img;
    public Text numTxt;
    public void setInstrument(int ins_id, string title, string content, int buyType, int price, int coolTime, int count = 0)
    {
        this.ins_id = ins_id;
        InstrumentTitleTxt.text = title ;
        // The cool time is formatted into text 240 and wrapped in a red rich-text tag after the
        // description.
        InstrumentContentTxt.text = content + "<color=#ff0000ff>(" + string.Format(ClientTextConfig.Dic[240].Value,coolTime)+ ")</color>";
        
        // Buy type 0 shows the Diamond sprite and 1 the Coin sprite; any other type leaves
        // Icon_Img unchanged.
        if (buyType == 0)
        {
            ResLoader.LoadRes<Sprite>("Diamond",ResPath.GetResUrl("sprites/ui/common.bundle"), delegate(Sprite sp)
            {
                Icon_Img.sprite = sp;
                Icon_Img.SetNativeSize();
            });
        }
        else if (buyType == 1)
        {
            ResLoader.LoadRes<Sprite>("Coin",ResPath.GetResUrl("sprites/ui/common.bundle"), delegate(Sprite sp)
            {
                Icon_Img.sprite = sp;
                Icon_Img.SetNativeSize();
            });
        }

        // A count of 0 hides the badge rather than showing zero.
        if (count == 0)
        {
            countObj.SetActive(false);
        }
        else
        {
            countObj.SetActive(true);
            InstrumentCountTxt.text = string.Empty + count;
        }

        ResLoader.LoadRes<Sprite>("Prop" + ins_id, ResPath.GetResUrl("sprites/ui/store.bundle"), delegate (Sprite sp)
        {
            Head_Img.sprite = sp;
            Head_Img.SetNativeSize();
        });

        numTxt.text = string.Empty + price;
    }
}
