/*
 * Fills one achievement row. It sets the text, a score/count progress bar, an optional designation
 * title and a reward icon loaded asynchronously from the common bundle. It also enables or greys
 * out the claim button. getDesignation supplies the title, found through the achievement's
 * Ach_designation. getAchievement turns an id into a "(position/total)" string within its
 * achievement type. SetComplete and setDailyAchievementComplete only swap the button label.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;
using Common.Res;
using System.Collections.Generic;
using Common.Utils;
using System;

public class AchievementTempRef : MonoBehaviour {

    /// <summary>
    /// setAchievement reads this id to pick the designation, so it has to be set before that call.
    /// </summary>
    public int ach_id;
	public Text AchievementTxt;
	public Button AchievementBtn;
	public Text AchievementBtnTxt;
	public Text TipText;
	public Slider progress;
	public GameObject des_object;
	public Text Nor_Txt;
	public Image Nor_Img;
	
	/// <summary>
	/// The gold value is shown as the reward amount, and rew_type picks its icon. The check flag
	/// decides whether the claim button can be pressed.
	/// </summary>
	public void setAchievement( string content, float gold, float score, float count, int type, int rew_type, bool check = false)
	{
        AchievementTxt.text = content;
        AchievementBtnTxt.text = ClientTextConfig.Dic[226].Value; //"领取";
        AchievementBtn.gameObject.SetActive(true);
        // An empty result here hides des_object further down.
        string designationDesc = getDesignation(ach_id);
        TipText.text = ClientTextConfig.Dic[225].Value;//"完成进度";

        // Score 3 of count 10 gives a slider value of 0.3 and the text "3/10".
        progress.value = score / count;
        // The progress text is a child named "Num" of the slider, looked up on every call.
        Text progressTxt = progress.transform.FindChild("Num").gameObject.GetComponent<Text>();
        progressTxt.text = score + "/" + count;
        if (designationDesc != string.Empty)
        {
            des_object.SetActive(true);
            Text designation = des_object.transform.FindChild("designation").gameObject.GetComponent<Text>();
            designation.text = designationDesc;
        }
        else
        {
            des_object.SetActive(false);
        }
        Nor_Txt.text = string.Empty + gold;
		// The sprite is assigned in a load callback, so it may arrive after this method returns. A
		// rew_type other than 0, 1 or 2 leaves the previous sprite in place.
		if(rew_type==0)//钻石 图片 icon_diamond
		{
            ResLoader.LoadRes<Sprite>("Diamond", ResPath.GetResUrl("sprites/ui/common.bundle"), (Sprite sp) =>
            {
                Nor_Img.sprite = sp;
                Nor_Img.SetNativeSize();
            });
		}
        else if (rew_type == 1)//金币
        {
            ResLoader.LoadRes<Sprite>("Coin", ResPath.GetResUrl("sprites/ui/common.bundle"), (Sprite sp) =>
            {
                Nor_Img.sprite = sp;
                Nor_Img.SetNativeSize();
            });
        }
        else if(rew_type==2)//经验糖果
        {
            ResLoader.LoadRes<Sprite>("ExpCandy", ResPath.GetResUrl("sprites/ui/common.bundle"), (Sprite sp) =>
            {
                Nor_Img.sprite = sp;
                Nor_Img.SetNativeSize();
            });
        }
		// When check is true the button is clickable with a green label. Otherwise it is disabled
		// with a grey-brown label.
		if (check)
		{
            AchievementBtn.interactable = true;
            AchievementBtnTxt.color = new Color32(48, 127, 46, 255);
		}
		else
		{
            AchievementBtn.interactable = false;
            AchievementBtnTxt.color = new Color32(114, 111, 92, 255);
		}
	}
    public void SetComplete(bool check = false)
    {
        if (check)//完成
        {
            AchievementBtnTxt.text = ClientTextConfig.Dic[230].Value;
        }
        else
        {
            AchievementBtnTxt.text = ClientTextConfig.Dic[226].Value;
        }
    }
    public void SetCountAndScore(int score, int count)
    {
        // The cast to float keeps integer division from truncating, so 3 and 10 give 0.3 rather
        // than 0.
        progress.value = (float)score / count;

        Text progressTxt = progress.transform.FindChild("Num").gameObject.GetComponent<Text>();
        progressTxt.text = score + "/" + count;
    }
    public void setDailyAchievementComplete()
    {
        AchievementBtnTxt.text = ClientTextConfig.Dic[230].Value;
    }

	/// <summary>
	/// Collects every config sharing this id's Ach_type, sorts them by Id and reports the 1-based
	/// position. For example, ids 4, 7 and 9 of one type with id 7 give "(2/3)". An unknown id
	/// returns an empty string.
	/// </summary>
	public string getAchievement(int id)
	{
		if (AchievementConfig.Dic.ContainsKey(id))
		{
			AchievementConfig config = AchievementConfig.Dic[id];
            List<AchievementConfig> achList = new List<AchievementConfig>();
			int index = 0;
			for (int i = 0;i<AchievementConfig.Arr.Count;i++)
			{
                AchievementConfig other = AchievementConfig.Arr[i];
				if (other.Ach_type==config.Ach_type)
				{
					achList.Add(other);
				}
			}

			SortList(achList);

			for (int k =0 ; k <achList.Count;k++)
			{
                AchievementConfig c = achList[k];
				if (c.Id == config.Id)
				{
					// This is a 1-based position. It stays 0 if no entry in the list carries this
					// Id.
					index = k+1;
				}
			}

			return "(" + index + "/" + achList.Count + ")";
		}

		return string.Empty;
	}

	/// <summary>
	/// The first lookup maps the achievement to its Ach_designation, and the second fetches that
	/// designation's Des_desc. Either lookup failing yields an empty string.
	/// </summary>
	public string getDesignation(int id)
	{
		if (AchievementConfig.Dic.ContainsKey(id))
		{
			AchievementConfig config = AchievementConfig.Dic[id];

			if (DesignationConfig.Dic.ContainsKey(config.Ach_designation))
			{
                DesignationConfig des = DesignationConfig.Dic[config.Ach_designation];
                return des.Des_desc;
			}

			return string.Empty;
		}

		return string.Empty;
	}

	/// <summary>
	/// Sorts in place, ascending by Id, so positions follow config id order.
	/// </summary>
	public void SortList(List<AchievementConfig> configs)
	{
        configs.Sort((AchievementConfig a, AchievementConfig b) =>
        {
            return a.Id.CompareTo(b.Id);
		});
	}
}
