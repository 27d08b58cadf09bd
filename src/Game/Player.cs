/*
 * Holds the client-side profile of a player as received from the server: identity, currencies,
 * social counters, records, achievements, owned skins and instruments. ParseWrap replaces
 * everything from a PlayerWrap, clearing and rebuilding each collection. It also stamps the local
 * clock so the daily-online counter keeps running between syncs. Afterwards, callers adjust
 * individual values through the setters and the helper methods, which replace entries by ID rather
 * than appending duplicates. The collections are exposed by reference, so changes made through
 * BuyedSkins and the list properties act on the same objects that ParseWrap later clears.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class Player
    {
        private const string IMA_NAME = "CODE_IMA_NAME";

        private string _uid;
        private string _userName;
        private string _ip;
        private string _nickName;
        private int _skinID;
        private int _iconID;
        private Gender _gender;
        private int _constellation;
        private int _money;
        private int _coin;
        private int _grade;
        private int _designation;
        private int _followCount;
        private int _fansCount;
        private int _likeCount;
        private int _againstCount;
        private int _blackCount;
        private int _maxMatchKillCount;
        private int _maxConKillCount;
        private int _maxLength;
        private int _totalShareReward;
        private int _validShareReward;
        private long _totalScore;
        private long _totalAwardGet;
        private long _changeNameTime;
        private long _longestLiveTime;
        private long _loginTime;
        private long _onlineTime;
        private long _createTime;
        private long _totalBuffItem;
        private bool _isFollowed;
        private bool _isBlacked;
        
        private long _dailyOnlineTime;
        private int _dailyAdsCount1;
        private int _dailyAdsCount2;
        private int _adsRemainTime;

        /// <summary>
        /// -1 marks a player that has not been synced yet, and ParseWrap sets both values to
        /// Time.realtimeSinceStartup. DailyOnlineTime adds elapsed time only while its stamp is
        /// above zero.
        /// </summary>
        private float _lastDailyUpdateTime = -1;
        private float _lastAdsUpdateTime = -1;

        // item record
        private Dictionary<int,long> _buyedSkins = new Dictionary<int, long>();
        private List<int> _designations = new List<int>();
        private Dictionary<int, Dictionary<int, int>> _takeInstruments = new Dictionary<int, Dictionary<int, int>>(); // gameType / (id => count)

        /// <summary>
        /// A capacity of 20 only presizes these lists; they grow beyond it as needed.
        /// </summary>
        private List<RecordInfo> _recordInfos = new List<RecordInfo>(20);
        private List<AchievementInfo> _achievementInfos = new List<AchievementInfo>(20);
        private List<InstrumentInfo> _instrumentInfos = new List<InstrumentInfo>(20);

        public Player()
        {
        }

        public string UID
        {
            get { return _uid; }
        }

        public string UserName
        {
            get { return _userName; }
        }

        public string IP
        {
            get { return _ip; }
        }

        public string NickName
        {
            get { return _nickName; }
            set { _nickName = value; }
        }

        public int Grade
        {
            get { return _grade; }
            set { _grade = value; }
        }

        public int Money
        {
            get { return _money; }
            set { _money = value; }
        }

        public int Coin
        {
            get { return _coin; }
            set { _coin = value; }
        }

        /// <summary>
        /// Maps each skin ID to the expiry time received for it in ParseWrap.
        /// </summary>
        public Dictionary<int, long> BuyedSkins
        {
            get { return _buyedSkins; }
        }

        public List<RecordInfo> RecordsInfos
        {
            get { return _recordInfos; }
        }

        public List<AchievementInfo> AchievementInfos
        {
            get { return _achievementInfos; }
        }

        public List<InstrumentInfo> InstrumentInfos
        {
            get { return _instrumentInfos; }
        }

        public Dictionary<int, Dictionary<int, int>> TakeInstruments
        {
            get { return _takeInstruments; }
        }

        public List<int> Designations
        {
            get { return _designations; }
        }

        public Gender Gender
        {
            get { return _gender; }
            set { _gender = value; }
        }

        public int Constellation
        {
            get { return _constellation; }
            set { _constellation = value; }
        }

        public int CurDesignation
        {
            get { return _designation; }
            set { _designation = value; }
        }

        public int MaxMatchKillCount
        {
            get { return _maxMatchKillCount;}
            set { _maxMatchKillCount = value;}
        }

        public int MaxConKillCont
        {
            get { return _maxConKillCount; }
            set { _maxConKillCount = value;}
        }

        public int MaxLength
        {
            get { return _maxLength;}
            set { _maxLength = value;}
        }

        public int TotalShareReward
        {
            get { return _totalShareReward; }
            set { _totalShareReward = value; }
        }

        public int ValidShareReward
        {
            get { return _validShareReward; }
            set { _validShareReward = value; }
        }

        public long TotalScore
        {
            get { return _totalScore; }
            set { _totalScore = value; }
        }

        public long TotalAwardGet
        {
            get { return _totalAwardGet; }
            set { _totalAwardGet = value; }
        }

        /// <summary>
        /// Read-only here. It changes through SetUName or ParseWrap.
        /// </summary>
        public long ChangeNameTime
        {
            get { return _changeNameTime; }
        }

        public long LongestLiveTime
        {
            get { return _longestLiveTime;}
            set { _longestLiveTime = value;}
        }

        public long LoginTime
        {
            get { return _loginTime;}
        }

        public long CreateTime
        {
            get { return _createTime;}
        }

        public long OnlineTime
        {
            get { return _onlineTime; }
            set { _onlineTime = value; }
        }

        public long TotalBuffItem
        {
            get { return _totalBuffItem; }
            set { _totalBuffItem = value; }
        }

        public int IconID
        {
            get { return _iconID; }
            set { _iconID = value; }
        }

        public int SkinId
        {
            get { return _skinID; }
            set { _skinID = value; }
        }

        public int FollowCount
        {
            get { return _followCount; }
            set { _followCount = value; }
        }
        
        public int FansCount
        {
            get { return _fansCount; }
            set { _fansCount = value; }
        }

        public int LikeCount
        {
            get { return _likeCount; }
            set { _likeCount = value; }
        }

        public int AgainstCount
        {
            get { return _againstCount; }
            set { _againstCount = value; }
        }

        public int BlackCount
        {
            get { return _blackCount; }
            set { _blackCount = value; }
        }

        public bool IsFollowed
        {
            get { return _isFollowed;}
            set { _isFollowed = value;}
        }

        public bool IsBlacked
        {
            get { return _isBlacked;}
            set {_isBlacked = value;}
        }
        public float LastDailyUpdateTime
        {
            get
            {
                return _lastDailyUpdateTime;
            }
            set
            {
                _lastDailyUpdateTime = value;
            }
        }

        public float LastAdsUpdateTime
        {
            get
            {
                return _lastAdsUpdateTime;
            }
            set
            {
                _lastAdsUpdateTime = value;
            }
        }

        public long DailyOnlineTime
        {
            get
            {
                // Adds the whole seconds elapsed since the last stamp to the stored base. For
                // example, with a base of 300, stamped at 10.0 and read at 75.6, the result is 300
                // + (int)65.6 = 365. The setter changes only the base, so unless
                // LastDailyUpdateTime is restamped, the time elapsed since the old stamp is still
                // added on top.
                return _dailyOnlineTime + (_lastDailyUpdateTime > 0 ? (int)(Time.realtimeSinceStartup - _lastDailyUpdateTime) : 0);
            }
            set
            {
                _dailyOnlineTime = value;
            }
        }


        public int DailyAdsCount1
        {
            get
            {
                return _dailyAdsCount1;
            }
            set
            {
                _dailyAdsCount1 = value;
            }
        }

        public int DailyAdsCount2
        {
            get
            {
                return _dailyAdsCount2;
            }
            set
            {
                _dailyAdsCount2 = value;
            }
        }

        public int AdsRemainTime
        {
            get
            {
                return _adsRemainTime;
            }
            set
            {
                _adsRemainTime = value;
            }
        }
        /// <summary>
        /// Stores the new name together with the caller-supplied change time that ChangeNameTime
        /// reports.
        /// </summary>
        public void SetUName(string uname, long timestamp)
        {
            _userName = uname;
            _changeNameTime = timestamp;
        }

        /// <summary>
        /// Replaces by ID: the first entry with the same AchievementId is removed and the new one
        /// is appended. An updated achievement therefore moves to the end of the list.
        /// </summary>
        public void AddAchievement(AchievementInfo info)
        {
            for (int pre = 0; pre < _achievementInfos.Count; pre++)
            {
                AchievementInfo p = _achievementInfos[pre];
                if (p.AchievementId == info.AchievementId)
                {
                    _achievementInfos.RemoveAt(pre);
                    break;
                }
            }
            _achievementInfos.Add(info);
        }

        /// <summary>
        /// Same replace-by-ID rule as AddAchievement, keyed on InstrumentId.
        /// </summary>
        public void AddInstrumentInfo(InstrumentInfo info)
        {
            for (int pre = 0; pre < _instrumentInfos.Count; pre++)
            {
                InstrumentInfo p = _instrumentInfos[pre];
                if (p.InstrumentId == info.InstrumentId)
                {
                    _instrumentInfos.RemoveAt(pre);
                    break;
                }
            }
            _instrumentInfos.Add(info);
        }

        /// <summary>
        /// Returns true as soon as any entry of either task type is FINISHED, and false for an
        /// empty list. The two methods below narrow the same check to one task type.
        /// </summary>
        public bool HaveTaskCompeleteToGet()
        {
            for (int i = 0; i < _achievementInfos.Count; i++)
            {
                AchievementInfo ach = _achievementInfos[i];
                if (ach.AchievementState == AchievementStatuEnum.FINISHED)
                    return true;
            }
            return false;
        }

        public bool HaveAchievementCompeleteToGet()
        {
            for (int i = 0; i < _achievementInfos.Count; i++)
            {
                AchievementInfo ach = _achievementInfos[i];
                if (ach.AchievementState == AchievementStatuEnum.FINISHED && ach.TaskType == AchievementTaskTypeEnum.ACHIEVEMENT)
                    return true;
            }
            return false;
        }

        public bool HaveDailyCompeleteToGet()
        {
            for (int i = 0; i < _achievementInfos.Count; i++)
            {
                AchievementInfo ach = _achievementInfos[i];
                if (ach.AchievementState == AchievementStatuEnum.FINISHED && ach.TaskType == AchievementTaskTypeEnum.DAILY)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns a new dictionary copied from the stored one, so callers may change it without
        /// touching the player's table. An unknown game type yields an empty dictionary.
        /// </summary>
        public Dictionary<int, int> GetTakeInstrumentsByGameType(int gameType)
        {
            Dictionary<int, int> ret = new Dictionary<int, int>();
            if (_takeInstruments.ContainsKey(gameType))
            {
                foreach (var items in _takeInstruments[gameType])
                {
                    ret.Add(items.Key, items.Value);
                }
            }
            return ret;
        }

        /// <summary>
        /// Updates only an entry that already exists; a missing game type or id is ignored.
        /// AddTakeInstrument, by contrast, creates missing entries.
        /// </summary>
        public void updateTakeInstrumentsByGameType(int gameType, int id, int count)
        {
            if (_takeInstruments.ContainsKey(gameType))
            {
                Dictionary<int, int> instruments = _takeInstruments[gameType];
                if (instruments.ContainsKey(id))
                {
                    instruments[id] = count;
                }
            }
        }

        /// <summary>
        /// Decrements the count of an existing entry by one, and ignores missing entries. The
        /// arguments are id first, then gameType, which is the reverse of
        /// updateTakeInstrumentsByGameType.
        /// </summary>
        public void lessTakeInstruments(int id, int gameType)
        {
            if (_takeInstruments.ContainsKey(gameType))
            {
                Dictionary<int, int> instruments = _takeInstruments[gameType];
                if (instruments.ContainsKey(id))
                {
                    int count = instruments[id];
                    count--;
                    instruments[id] = count;
                }
            }
        }

        public void ClearTakeInstrument()
        {
            _takeInstruments.Clear();
        }

        /// <summary>
        /// Upserts a count. A new game type gets a fresh inner dictionary holding just this id,
        /// while an existing game type gets the id added or its count overwritten. For example,
        /// adding id 5 with count 2 to game type 1 twice leaves {1: {5: 2}}.
        /// </summary>
        public void AddTakeInstrument(int id, int gameType, int count = 0)
        {
            Dictionary<int, int> gameTypeDic = new Dictionary<int, int>();
            gameTypeDic.Add(id, count);
            if (_takeInstruments.ContainsKey(gameType))
            {
                if (_takeInstruments[gameType].ContainsKey(id))
                {
                    _takeInstruments[gameType][id] = count;
                }
                else
                {
                    _takeInstruments[gameType].Add(id, count);
                }
            }
            else
            {
                _takeInstruments.Add(gameType, gameTypeDic);
            }
        }

        /// <summary>
        /// Removes the id from that game type's table but keeps the inner dictionary even if it
        /// becomes empty. Unknown game types are ignored.
        /// </summary>
        public void DelTakeInstrument(int id, int gameType)
        {
            if (_takeInstruments.ContainsKey(gameType))
            {
                _takeInstruments[gameType].Remove(id);
            }
        }

        /// <summary>
        /// Overwrites every scalar field, then clears and rebuilds each collection from the wrap,
        /// so nothing from an earlier parse survives.
        /// </summary>
        public void ParseWrap(PlayerWrap pw)
        {
            _uid = pw.UID;
            _userName = pw.UserName;
            _nickName = pw.NickName;
            _ip = pw.IP;
            _skinID = pw.SkinID;
            _iconID = pw.IconID;
            // The cast does no range checking, so an integer outside Gender's members still
            // becomes a Gender value.
            _gender = (Gender)pw.Gender;
            _constellation = pw.Constellation;
            _designation = pw.DesignationID;
            _money = pw.Money;
            _coin = pw.Coin;
            _grade = pw.Grade;

            _followCount = pw.FollowCount;
            _fansCount = pw.FansCount;
            _likeCount = pw.LikeCount;
            _againstCount = pw.AgainstCount;
            _blackCount = pw.BlackCount;

            _isFollowed = pw.IsFollow;
            _isBlacked = pw.IsBlacklist;
            _maxMatchKillCount = pw.MaxMatchKill;
            _maxConKillCount = pw.MaxConKill;
            _maxLength = pw.MaxLength;
            _totalScore = pw.TotalScore;
            _totalAwardGet = pw.TotalAwardGet;
            _longestLiveTime = pw.LongestLiveTime;
            _changeNameTime = pw.ChangeNameTime;
            _loginTime = pw.LoginTime;
            _onlineTime = pw.OnlineTime;
            _createTime = pw.CreateTime;
            _totalShareReward =pw.TotalShareReward;
            _validShareReward =pw.ValidShareReward;
            _totalBuffItem = pw.TotalBuffItem;


            //parse skins
            _buyedSkins.Clear();
            for (int i = 0; i < pw.BuyedSkinIDs.Length; i++)
            {
                // Dictionary.Add throws an ArgumentException if the wrap lists the same skin ID
                // twice.
                _buyedSkins.Add(pw.BuyedSkinIDs[i].SkinID, pw.BuyedSkinIDs[i].ExpireTime);
            }

            //parse designations
            _designations.Clear();
            // Only the designation IDs are kept from each entry.
            for (int i = 0; i < pw.Designations.Length; i++)
            {
                _designations.Add(pw.Designations[i].DesId);
            }
            //parse recordinfos
            _recordInfos.Clear();
            // Each record, achievement and instrument gets a new info object parsed from its wrap.
            for (int i = 0; i < pw.FightRecords.Length; i++)
            {
                RecordInfo recordInfo = new RecordInfo();
                recordInfo.ParseWrap(pw.FightRecords[i]);
                _recordInfos.Add(recordInfo);
            }


            
            //parse achievements
            _achievementInfos.Clear();
            for (int i = 0; i < pw.Achievements.Length; i++)
            {
                AchievementInfo achievementInfo = new AchievementInfo();
                achievementInfo.ParseWrap(pw.Achievements[i]);
                _achievementInfos.Add(achievementInfo);
            }

            _takeInstruments.Clear();
            for (int i = 0; i < pw.TakeInstruments.Length; i++)
            {            
                // Each taken instrument is registered with a count of 0. A repeated id within one
                // game type collapses into a single entry.
                AddTakeInstrument(pw.TakeInstruments[i].Id, pw.TakeInstruments[i].GameType, 0);
            }

            _instrumentInfos.Clear();
            for (int i = 0; i < pw.Instruments.Length; i++)
			{
                InstrumentInfo instru = new InstrumentInfo();
                instru.ParseWrap(pw.Instruments[i]);
                _instrumentInfos.Add(instru);
            }

            _dailyOnlineTime = pw.DailyOnlineTime;
            _dailyAdsCount1 = pw.DailyWatchAdCnt1;
            _dailyAdsCount2 = pw.DailyWatchAdCnt2;
            // Stamping the local clock here makes DailyOnlineTime count up from the server value
            // received in this sync.
            _lastDailyUpdateTime = Time.realtimeSinceStartup;

            // LastAdsUpdateTime records when this remaining ad time arrived. AdsRemainTime itself
            // is returned without adjustment.
            _adsRemainTime = pw.AdRemainTime;
            _lastAdsUpdateTime = Time.realtimeSinceStartup;
		}
    }
}
