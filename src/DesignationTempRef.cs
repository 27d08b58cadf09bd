/*
 * Shows one designation entry. setDesignation fills its content text and background and then
 * applies a state; SetDesignationState later changes only the state. Each state picks a status
 * text from ClientTextConfig and a text colour, and toggles maskImg and gouImg: Get hides both,
 * Set shows only gouImg, None shows only maskImg.
 */
using Common.Res;
using Game;
using UnityEngine;
using UnityEngine.UI;

public class DesignationTempRef : MonoBehaviour
{
    /// <summary>
    /// For any value outside these three, both setters leave text, colour and images as they were,
    /// though des_state still stores the value.
    /// </summary>
    public enum DesignationMode
    {
        Get = 0,
        Set = 1,
        None = 2
    }

    public DesignationMode des_state;
    public int DesId;
    public Text ContentTxt;
    public Text StateTxt;
    public Image gouImg;
    public Image bgImg;
    public Image maskImg;
    public Button SelectBtn;
    
    /// <summary>
    /// bgtype picks the background sprite by name, so 2 loads Achievement2 from the achievement
    /// bundle. The state branches here duplicate SetDesignationState, so a change to one must be
    /// copied to the other.
    /// </summary>
    public void setDesignation(string content, int bgtype, DesignationMode type = DesignationMode.None)
    {
        des_state = type;
        ContentTxt.text = content;
        ResLoader.LoadRes<Sprite>("Achievement" + bgtype, ResPath.GetResUrl("sprites/ui/achievement.bundle"),delegate (Sprite sp)
        {
            bgImg.sprite = sp;
        });

        if (type == DesignationMode.Get)//可获得
        {
            StateTxt.text = ClientTextConfig.Dic[227].Value;
            StateTxt.color = new Color32(120, 84, 50, 255);
            maskImg.gameObject.SetActive(false);
            gouImg.gameObject.SetActive(false);
        }
        else if (type == DesignationMode.Set)//可使用
        {
            StateTxt.text = ClientTextConfig.Dic[228].Value;
            StateTxt.color = new Color32(17, 159, 47, 255);
            maskImg.gameObject.SetActive(false);
            gouImg.gameObject.SetActive(true);
        }
        else if (type == DesignationMode.None)//不可获得
        {
            StateTxt.color = new Color32(174, 44, 68, 255);
            StateTxt.text = ClientTextConfig.Dic[229].Value;
            maskImg.gameObject.SetActive(true);
            gouImg.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Leaves ContentTxt and the background as setDesignation set them.
    /// </summary>
    public void SetDesignationState(DesignationMode state)
    {
        des_state = state;
        if (state == DesignationMode.Get)//可获得
        {
            StateTxt.text = ClientTextConfig.Dic[227].Value;
            StateTxt.color = new Color32(120, 84, 50, 255);
            maskImg.gameObject.SetActive(false);
            gouImg.gameObject.SetActive(false);
        }
        else if (state == DesignationMode.Set)//可使用
        {
            StateTxt.text = ClientTextConfig.Dic[228].Value;
            StateTxt.color = new Color32(17, 159, 47, 255);
            maskImg.gameObject.SetActive(false);
            gouImg.gameObject.SetActive(true);
        }
        else if (state == DesignationMode.None)//不可获得
        {
            StateTxt.color = new Color32(174, 44, 68, 255);
            StateTxt.text = ClientTextConfig.Dic[229].Value;
            maskImg.gameObject.SetActive(true);
            gouImg.gameObject.SetActive(false);
        }
    }
}
