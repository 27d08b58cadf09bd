/*
 * Builds and refreshes the list of instruments a player can take into one game type. Start reads
 * gameType, so SetInit must set it and find the count label first. Start filters InstrumentConfig
 * via initInstrumentData, clones the Item template for each entry and wires its click. Clicking an
 * unowned instrument, or an owned one with zero count, opens the BuyInstruments dialog; otherwise
 * it sends TAKE or CANCEL depending on the item's check mark. UpdateInstrumentItems reruns the
 * filter, rewires existing items and rewrites the taken/limit label.
 */
using System.Collections.Generic;
using Common.Res;
using Game;
using UnityEngine;
using UnityEngine.UI;

public class InstrumentsList : MonoBehaviour
{
    GameObject itemObj;
    Text itemListText;
    /// <summary>
    /// Filtered configs, cleared and refilled by initInstrumentData.
    /// </summary>
    List<InstrumentConfig> _insDataInstrumentArr = new List<InstrumentConfig>();
    /// <summary>
    /// Start fills this. UpdateInstrumentItems only touches ids already here, so an instrument that
    /// becomes eligible later gets no item.
    /// </summary>
    private Dictionary<int, InstrumentItem> _insDic = new Dictionary<int, InstrumentItem>();

    /// <summary>
    /// Take limit for the player's grade, recomputed in UpdateInstrumentItems.
    /// </summary>
    private int maxCount = 0;
    int gameType = 0;
    int maxCountLv = 0;

    public void SetInit(int gametype)
    {
        itemListText = transform.parent.FindChild("instrumentCount").GetComponent<Text>();
        gameType = gametype;
    }

    private void Start()
    {
        // Fetched once and captured by every click handler built below.
        UIBuyInstruments buyInstrumentUi = (App.UI.GetUI("BuyInstruments")) as UIBuyInstruments;
        itemObj = transform.FindChild("Item").gameObject;
        initInstrumentData();

        for (int i = 0; i < _insDataInstrumentArr.Count; i++)
        {
            InstrumentConfig data = _insDataInstrumentArr[i];

            InstrumentInfo info = GetMyInStruments(data.Id);

            GameObject obj = Instantiate(itemObj, Vector3.zero, transform.rotation) as GameObject;
            obj.transform.SetParent(this.transform);
            obj.transform.localScale = new Vector3(1,1,1);
            obj.SetActive(true);

            InstrumentItem item = obj.AddComponent<InstrumentItem>();
            item.SetUI();
            // Checked means the id is already among the player's taken instruments for this game
            // type.
            item.SetCheck(Check(data.Id));
            if (info == null)
            {
                item.SetValue(data.Id, data.Ins_title, 0);
                Button btn = obj.GetComponent<Button>();
                btn.onClick.RemoveAllListeners();
                // Without an InstrumentInfo the instrument is not owned, so a click opens the
                // purchase dialog, and its result code comes back to BuyInstrumentResult.
                btn.onClick.AddListener(delegate
                {
                    buyInstrumentUi.Open(data, delegate (int code)
                    {
                        BuyInstrumentResult(code);
                    });
                    App.UI.Active("BuyInstruments");
                });
            }
            else
            {
                item.SetValue(data.Id, data.Ins_title, info.InstrumentCount);

                Button btn = obj.GetComponent<Button>();
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(delegate
                {
                    // Nothing in this handler flips the check mark; it changes only when
                    // UpdateInstrumentItems reruns Check.
                    if (item.GetCheck())
                    {
                        App.RPC.Send(ServerGSCmdsCodes.CANCEL_INSTRUMENTS, data.Id, gameType);
                    }
                    else
                    {
                        if (info.InstrumentCount == 0)
                        {
                            buyInstrumentUi.Open(data, delegate (int code)
                            {
                                BuyInstrumentResult(code);
                            });

                            App.UI.Active("BuyInstruments");

                            return;
                        }
                        App.RPC.Send(ServerGSCmdsCodes.TAKE_INSTRUMENTS, data.Id, gameType);
                    }
                });
            }

            // Dictionary.Add throws on a repeated id, so the filtered list must hold each id once.
            _insDic.Add(data.Id,item);
            
        }


    }

    public void BuyInstrumentResult(int code)
    {
        // Code 0 is success: show text 231 and refresh the list. Other codes show their
        // ErrorConfig text, or nothing if the code is unknown.
        if (code == 0)
        {
            App.Instance.ErrorTip.Show(Game.ClientTextConfig.Dic[231].Value);
            UpdateInstrumentItems();
        }
        else
        {
            if (Game.ErrorConfig.Dic.ContainsKey(code))
            {
                App.Instance.ErrorTip.Show(Game.ErrorConfig.Dic[code].Value);
            }
        }
    }

    /// <summary>
    /// Keeps the limit of the last row whose level the grade reaches, stopping at the first row
    /// above it, so the table is read in ascending level order. E.g. rows at lv 1, 10, 20 and grade
    /// 15 give the lv 10 limit; grade 0 gives 0.
    /// </summary>
    private int GetCurMaxCount()
    {
        int count = 0;
        for (int i = 0; i < Game.InstrumentMaxTakeCountConfig.Arr.Count; i++)
        {
            Game.InstrumentMaxTakeCountConfig config = Game.InstrumentMaxTakeCountConfig.Arr[i];
            if(App.Game.Player.Grade >= config.Ins_lv)
            {
                count = config.Ins_take_max;
            }
            else
            {
                break;
            }
        }
        return count;
    }

    /// <summary>
    /// Returns the first row above the player's grade, else the last row; returns null only for an
    /// empty table. When the last row comes back for a top grade, its limit equals maxCount, which
    /// picks the plain label in UpdateInstrumentItems.
    /// </summary>
    private Game.InstrumentMaxTakeCountConfig GetNearbiggerTakeCountConfig()
    {
        for (int i = 0; i < Game.InstrumentMaxTakeCountConfig.Arr.Count; i++)
        {
            Game.InstrumentMaxTakeCountConfig config = Game.InstrumentMaxTakeCountConfig.Arr[i];
            if (config.Ins_lv > App.Game.Player.Grade)
            {
                return config;
            }
        }
        if(Game.InstrumentMaxTakeCountConfig.Arr.Count > 0)
        {
            return Game.InstrumentMaxTakeCountConfig.Arr[Game.InstrumentMaxTakeCountConfig.Arr.Count - 1];
        }
        return null;
    }

    /// <summary>
    /// Exact match on level: returns the first matching row's limit, or 0 when no row has that
    /// level.
    /// </summary>
    private int GetCanTakeCountByLv(int lv)
    {
        for (int i = 0; i < Game.InstrumentMaxTakeCountConfig.Arr.Count; i++)
        {
            Game.InstrumentMaxTakeCountConfig config = Game.InstrumentMaxTakeCountConfig.Arr[i];
            if(config.Ins_lv == lv)
            {
                return config.Ins_take_max;
            }
        }
        return 0;  
    }

    private bool Check(int id)
    {
        // A missing game type and a missing id both count as not taken.
        if (App.Game.Player.TakeInstruments.ContainsKey(gameType))
        {
            if (App.Game.Player.TakeInstruments[gameType].ContainsKey(id))
            {
                return true;
            }
        }
        return false;
    }

    public void UpdateInstrumentItems()
    {
        initInstrumentData();
        maxCount = GetCurMaxCount();

        UIBuyInstruments buyInstrumentUi = (App.UI.GetUI("BuyInstruments")) as UIBuyInstruments;

        for (int index = 0; index < _insDataInstrumentArr.Count; index++)
        {
            InstrumentConfig data = _insDataInstrumentArr[index];
            InstrumentInfo info = GetMyInStruments(data.Id);

            if (_insDic.ContainsKey(data.Id))
            {
                InstrumentItem item = _insDic[data.Id];

                GameObject go = item.gameObject;

                item.SetUI();
                item.SetCheck(Check(data.Id));
                if (info == null)
                {
                    item.SetValue(data.Id, data.Ins_title, 0);
                    Button btn = go.GetComponent<Button>();
                    btn.onClick.RemoveAllListeners();
                    // The listener is rebound so its closure holds the refreshed info rather than
                    // the one captured earlier.
                    btn.onClick.AddListener(delegate
                    {
                        buyInstrumentUi.Open(data, delegate (int code)
                        {
                            BuyInstrumentResult(code);
                        });
                        App.UI.Active("BuyInstruments");
                    });
                }
                else
                {
                    item.SetValue(data.Id, data.Ins_title, info.InstrumentCount);

                    Button btn = go.GetComponent<Button>();
                    btn.onClick.RemoveAllListeners();
                    btn.onClick.AddListener(delegate
                    {
                        if (item.GetCheck())
                        {
                            App.RPC.Send(ServerGSCmdsCodes.CANCEL_INSTRUMENTS, data.Id, gameType);
                        }
                        else
                        {
                            if (info.InstrumentCount == 0)
                            {
                                buyInstrumentUi.Open(data, delegate (int code)
                                {
                                    BuyInstrumentResult(code);
                                });

                                App.UI.Active("BuyInstruments");

                                return;
                            }
                            App.RPC.Send(ServerGSCmdsCodes.TAKE_INSTRUMENTS, data.Id, gameType);
                        }
                    });
                }

            }
        }

        Game.InstrumentMaxTakeCountConfig nextConfig = GetNearbiggerTakeCountConfig();

        // With an empty limit table the label is left unchanged. Text 234 also names the next
        // level and its limit; e.g. 2 taken of 3, next row lv 10 limit 4, formats (2/3), 10, 4.
        if (nextConfig != null) {
            if(maxCount >= nextConfig.Ins_take_max)
            {
                itemListText.text = string.Format(Game.ClientTextConfig.Dic[239].Value, "(" + App.Game.Player.GetTakeInstrumentsByGameType(gameType).Count + "/" + maxCount + ")");
            }
            else
            {
                itemListText.text = string.Format(Game.ClientTextConfig.Dic[234].Value, "(" + App.Game.Player.GetTakeInstrumentsByGameType(gameType).Count + "/" + maxCount + ")", nextConfig.Ins_lv, nextConfig.Ins_take_max);
            } 
        }
    }


    private Game.InstrumentInfo GetMyInStruments(int id)
    {
        foreach (Game.InstrumentInfo data in App.Game.Player.InstrumentInfos)
        {
            if (data.InstrumentId == id)
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Keeps configs whose score needs are met by the player's total score, whose Ins_gamescene
    /// list does not contain this game type, and whose Ins_type is 0.
    /// </summary>
    private void initInstrumentData()
    {
        _insDataInstrumentArr.Clear();
        for (int index = 0; index < Game.InstrumentConfig.Arr.Count; index++)
        {
            Game.InstrumentConfig data = Game.InstrumentConfig.Arr[index];
            if(data.Ins_score <= App.Game.Player.TotalScore 
                && !IsInArray(data.Ins_gamescene, gameType)
                && data.Ins_type == 0)
            {
                _insDataInstrumentArr.Add(data);
            }
            
        }
    }

    private bool IsInArray(int[] arr,int id)
    {
        for (int i = 0; i < arr.Length; i++)
        {
            if(arr[i] == id)
            {
                return true;
            }
        }
        return false;
    }
}
