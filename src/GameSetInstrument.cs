/*
 * Controls one in-game instrument button that has a use count and a cooldown. SetUI must run first
 * to find the widgets. SetIns_config then sets title, icon, click listener and cooldown length and
 * starts disabled, and SetCount updates the remaining uses. A click calls the use action only
 * after the cooldown has passed. DoSkillCooling spends a use and restarts the timing, and Update
 * re-enables the button and drains the mask, all on Time.realtimeSinceStartup.
 */
using System;
using Common.Res;
using Game;
using UnityEngine;
using UnityEngine.UI;

public class GameSetInstrument : MonoBehaviour
{
    /// <summary>
    /// Cooldown in seconds; SetIns_config overwrites it, using 5 when the config's cool time is 0.
    /// </summary>
    public int CDTime = 100;
    private Text nameTxt;
    private Image head;
    private Button btn;
    private int id;
    private Action<int> useAction;
    private Image mask;
    private int CurCount;

    private InstrumentConfig m_config;

    /// <summary>
    /// Starts far in the past so CanUseSkill is true before the first use.
    /// </summary>
    private float _lastTime = -100000f;

    private bool cooling = false;

    public void SetUI()
    {
        nameTxt = this.transform.FindChild("Instrument/Title").GetComponent<Text>();
        head = this.transform.FindChild("Instrument/ItemHead").GetComponent<Image>();
        btn = this.transform.FindChild("InstrumentBtn").GetComponent<Button>();
        mask = this.transform.FindChild("Instrument/Mask").GetComponent<Image>();
    }

    public void SetIns_config(InstrumentConfig config)
    {
        m_config = config;
        this.id = config.Id;
        this.nameTxt.text = m_config.Ins_title + "<color=#ff0000ff>(" + CurCount + ")</color>";
        
        ResLoader.LoadRes<Sprite>("GameProp" + config.Id, ResPath.GetResUrl("sprites/ui/game.bundle"), delegate (Sprite sp)
        {
            head.sprite = sp;
            head.SetNativeSize();
        });

        // Old listeners are removed first so repeated config calls don't stack clicks.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(delegate
        {
            if(useAction != null && CanUseSkill)
            {
                useAction(id);
            }
        });
        if(config.Ins_cool_time == 0)
        {
            CDTime = 5;
        }
        else
        {
            CDTime = config.Ins_cool_time;
        }
        
        // With count above 0 and the initial _lastTime, Update enables the button on the next
        // frame.
        DisableSkill();
    }

    private void updateInsCount()
    {
        if (nameTxt)
        {
            this.nameTxt.text = m_config.Ins_title + "<color=#ff0000ff>(" + CurCount + ")</color>";
        }
    }

    public void SetCount(int count)
    {
        this.CurCount = count;
        if (m_config != null)
        {
            updateInsCount();
        }
        // Update skips a count of 0 or below, so the button stays disabled until the count rises.
        if (CurCount <= 0)
        {
            DisableSkill();
        }
    }

    public void SetUseAction(Action<int> use)
    {
        this.useAction = use;
    }

    public void ClearUseAction()
    {
        this.useAction = null;
    }

    private void EnableSkill()
    {
        this.mask.fillAmount = 0f;
        this.btn.interactable = true;
    }

    private void DisableSkill()
    {
        this.mask.fillAmount = 1f;
        this.btn.interactable = false;
    }

    /// <summary>
    /// If this use leaves 0, cooling is not set and the button stays disabled.
    /// </summary>
    public void DoSkillCooling()
    {
        this._lastTime = Time.realtimeSinceStartup;
        this.CurCount--;
        this.DisableSkill();
        updateInsCount();
        if(CurCount > 0)
        {
            cooling = true;
        }
    }

    public void Update()
    {
        if(CurCount > 0)
        {
            if (Time.realtimeSinceStartup - _lastTime >= CDTime)
            {
                EnableSkill();
            }
            else if (cooling)
            {
                // Drains linearly: with CDTime 10, 4 s after use the fill is 1 − 0.4 = 0.6.
                this.mask.fillAmount = 1f - (Time.realtimeSinceStartup - _lastTime) / CDTime;
            }
        }
    }

    public bool CanUseSkill { get { return (Time.realtimeSinceStartup - this._lastTime >= this.CDTime); } }
}
