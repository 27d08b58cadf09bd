/*
 * Runs a purchase dialog for one instrument. init wires the dialog's buttons once;
 * OpenBuyInstrument then loads a config and resets the quantity; the confirm button passes the id,
 * quantity and a built message to the listener set by AddBuyListener. The quantity in Count stays
 * within 1..99, and every caller that steps it then calls UpdateCount to show it with its total
 * price. Each click on add or minus steps by one. Holding a button makes Update step repeatedly,
 * and heldBtn stops the click that ends a hold from adding one more step.
 */
using Common.Res;
using Game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BuyInstrumentsRef : MonoBehaviour
{
    /// <summary>
    /// Receives the instrument id, the chosen quantity and the confirmation text built when the
    /// confirm button is pressed.
    /// </summary>
    public delegate void BuyInstrument(int id, int count, string tipContent);

    /// <summary>
    /// Set by AddBuyListener; while null, pressing confirm does nothing.
    /// </summary>
    private BuyInstrument _call;
    private GameObject instrumentObj;
    private int instrumentid;
    private InputField countInf;
    private Text moneyTxt;
    private Text nameTxt;
    private Image headImg;
    private Image IconImg;
    private int Count;
    
    private ButtonState btnState = ButtonState.BTN_UP;
    // The button whose hold has just stepped the count; the click that ends that hold steps nothing.
    private ButtonState heldBtn = ButtonState.BTN_UP;
    private Game.InstrumentConfig _config;
    /// <summary>
    /// Counts the Update frames the current hold has run past the delay; it drives the pacing in
    /// ChangeAddCount/ChangeDesCount, and OnPointerUp reads it to tell a hold from a plain press
    /// before zeroing it.
    /// </summary>
    private int changeDis;
    private float lastPresstime;
    /// <summary>
    /// Seconds a button must stay down before Update starts stepping the count.
    /// </summary>
    private float delay = 0.2f;


    private enum ButtonState
    {
        ADD_BTN_DOWN = 1,
        DES_BTN_DOWN = 2,
        BTN_UP = 3,
    }

    /// <summary>
    /// Must run once before OpenBuyInstrument, because it looks up every child widget used later;
    /// it also hides the panel, and each further call adds another listener to every button.
    /// </summary>
    public void init(GameObject g)
    {
        instrumentObj = g;
        instrumentObj.SetActive(false);
        countInf = instrumentObj.transform.FindChild("Item/Count").GetComponent<InputField>();
        moneyTxt = instrumentObj.transform.FindChild("Item/Money").GetComponent<Text>();
        nameTxt = instrumentObj.transform.FindChild("Item/Name").GetComponent<Text>();
        headImg = instrumentObj.transform.FindChild("Item/Head").GetComponent<Image>();
        IconImg = instrumentObj.transform.FindChild("Item/Icon").GetComponent<Image>();
        UnityAction closeAction = null;
        Button btnClose = instrumentObj.transform.FindChild("BtnClose").GetComponent<Button>();
        if (closeAction == null)
            closeAction = new UnityAction(() => { App.UI.DeActive("BuyInstruments", false); });

        btnClose.onClick.AddListener(closeAction);
        UnityAction addAction = null;
        Button btnAdd = instrumentObj.transform.FindChild("AddBtn").GetComponent<Button>();
        
        // heldBtn is cleared after it is read, so only the single click that ends a hold is
        // skipped.
        if (addAction == null)
            addAction = new UnityAction(delegate { if (heldBtn != ButtonState.ADD_BTN_DOWN) AddCount(1); heldBtn = ButtonState.BTN_UP; UpdateCount(); });

        btnAdd.onClick.AddListener(addAction);
        
        // Both step buttons share these down/up handlers, which tell them apart by object name.
        GUI_EventTriggrListener.GetEventTriggerListener(btnAdd.gameObject).OnPointDownDelegate = OnPointerDown;
        GUI_EventTriggrListener.GetEventTriggerListener(btnAdd.gameObject).OnPointUpDelegate = OnPointerUp;
        UnityAction desAction = null;
        Button btnDes = instrumentObj.transform.FindChild("DesBtn").GetComponent<Button>();
        if (desAction == null)
            desAction = new UnityAction(delegate { if (heldBtn != ButtonState.DES_BTN_DOWN) DesCount(1); heldBtn = ButtonState.BTN_UP; UpdateCount(); });

        btnDes.onClick.AddListener(desAction);

        GUI_EventTriggrListener.GetEventTriggerListener(btnDes.gameObject).OnPointDownDelegate = OnPointerDown;
        GUI_EventTriggrListener.GetEventTriggerListener(btnDes.gameObject).OnPointUpDelegate = OnPointerUp;
        
        UnityAction yesAction = null;
        Button btnYes = instrumentObj.transform.FindChild("BtnYes").GetComponent<Button>();
        
        if (yesAction == null)
        {
            yesAction = delegate
            {
                if (_call != null)
                {
                    // The message is text 235, then 236 filled with quantity and title, then a
                    // price line from 237 (buy type 0) or 238 (type 1) filled with Count ×
                    // Ins_gold, e.g. 3 × 50 = 150; any other buy type gets no price line.
                    string content = string.Empty;
                    content = ClientTextConfig.Dic[235].Value;
                    content +=
                        string.Format(ClientTextConfig.Dic[236].Value, Count, _config.Ins_title);
                    
                    if (_config.Ins_buy_type == 0)
                    {
                        content +=
                            string.Format(ClientTextConfig.Dic[237].Value, Count * _config.Ins_gold);
                    }
                    else if (_config.Ins_buy_type == 1)
                    {
                        content +=
                            string.Format(ClientTextConfig.Dic[238].Value, Count * _config.Ins_gold);
                    }
                      
                    _call(instrumentid, Count, content);
                }
            };
        }
        btnYes.onClick.AddListener(yesAction);
    }

    private void AddCount(int count)
    {
        Count = Count + count;
        if (Count >= 99) Count = 99;
    }
    private void DesCount(int count)
    {
        Count = Count - count;
        if (Count < 1) Count = 1;
    }
    
    /// <summary>
    /// Buy type 0 loads the Diamond sprite and 1 the Coin sprite; other types keep the previous
    /// icon. The head sprite name is built from instrumentid, so that field must already hold the
    /// new id.
    /// </summary>
    private void SetBuyItem(Game.InstrumentConfig config)
    {
        nameTxt.text = config.Ins_desc;

        if (config.Ins_buy_type == 0)
        {
            ResLoader.LoadRes<Sprite>("Diamond",ResPath.GetResUrl("sprites/ui/common.bundle"), delegate(Sprite sp)
            {
                IconImg.sprite = sp;
                IconImg.SetNativeSize();
            });
        }
        else if (config.Ins_buy_type == 1)
        {
            ResLoader.LoadRes<Sprite>("Coin",ResPath.GetResUrl("sprites/ui/common.bundle") ,delegate(Sprite sp)
            {
                IconImg.sprite = sp;
                IconImg.SetNativeSize();
            });
        }

        ResLoader.LoadRes<Sprite>("Prop"+instrumentid,ResPath.GetResUrl("sprites/ui/store.bundle"), delegate (Sprite sp)
        {
            headImg.sprite = sp;
            headImg.SetNativeSize();
        });
        

        UpdateCount();
    }

    /// <summary>
    /// Reads _config, so it only works after OpenBuyInstrument has stored a config.
    /// </summary>
    private void UpdateCount()
    {
        countInf.text = string.Empty+Count;
        moneyTxt.text = string.Empty+(Count * _config.Ins_gold);
    }

    /// <summary>
    /// _config and instrumentid are set before SetBuyItem because it reads both. The panel is not
    /// activated here.
    /// </summary>
    public void OpenBuyInstrument(int id, Game.InstrumentConfig config)
    {
        _config = config;
        Count = 1;
        instrumentid = id;
        SetBuyItem(config);
    }

    public void AddBuyListener(BuyInstrument call)
    {
        _call = call;
    }

    /// <summary>
    /// Any object not named AddBtn counts as the minus button.
    /// </summary>
    public void OnPointerDown(GameObject gameData, Vector2 v)
    {
        heldBtn = ButtonState.BTN_UP;
        if (gameData.name == "AddBtn")
        {
            btnState = ButtonState.ADD_BTN_DOWN;
            lastPresstime = Time.time;
        }
        else
        {
            btnState = ButtonState.DES_BTN_DOWN;
            lastPresstime = Time.time;
        }
    }
    public void OnPointerUp(GameObject gameData)
    {
        // If the hold stepped at least once, record its button so the click that follows this
        // release steps nothing; after a short press BTN_UP stays and the click steps as usual.
        heldBtn = changeDis > 0 ? btnState : ButtonState.BTN_UP;
        changeDis = 0;
        btnState = ButtonState.BTN_UP;

    }
    public void Update()
    {
        if (btnState == ButtonState.ADD_BTN_DOWN)
        {
            if (Time.time - lastPresstime > delay)
            {
                changeDis++;
                ChangeAddCount();
            }
        }
        else if(btnState == ButtonState.DES_BTN_DOWN)
        {
            if (Time.time - lastPresstime > delay)
            {
                changeDis++;
                ChangeDesCount();
            }
        }
    }

    private void ChangeAddCount()
    {
        // For frames 1–99 it steps by 1 only on frames 1, 11, …, 91, ten steps in all; from frame
        // 100 it steps by 2 every frame. E.g. from Count 1, after 99 frames Count is 11, then it
        // climbs 2 per frame up to 99.
        if(changeDis < 100)
        {
            if (changeDis % 10 == 1)
                AddCount(1);
        }
        else
        {
            AddCount(2);
        }
        UpdateCount();
    }

    private void ChangeDesCount()
    {
        // Same pacing as ChangeAddCount, downward, stopping at 1.
        if(changeDis < 100)
        {
            if (changeDis % 10 == 1)
                DesCount(1);
        }
        else
        {
            DesCount(2);
        }
        UpdateCount();
    }
}
