/*
 * Loads the game's configuration tables. ConfLoader maps each config file name to a handler that
 * parses the file's text into a table class and then bumps a shared counter. Load requests every
 * file, decrypts the bytes, decodes them as UTF-8 and passes the text to that file's handler. Each
 * table class keeps its rows twice, in a static dictionary keyed by Id and in a static list in
 * file order, and ParseText rebuilds both from one JSON object per non-blank line. Callers poll
 * IsAllLoaded or LoadedPercent to learn when the handlers have run.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;
using Common;
using Common.Log;
using Common.Res;
using Common.MiniJSON;
using Common.Utils;
using Game.UI;

namespace Game
{
    /// <summary>
    /// Has no instance state; the registry, the counter and the progress values are all static, so
    /// they are shared by the whole process.
    /// </summary>
    public class ConfLoader
    {
        /// <summary>
        /// Maps each file name under conf/ to its handler. A handler runs ParseText and only then
        /// increments _loadedCount, so a handler whose parse throws leaves the count short. The
        /// number of keys is the total that progress is measured against.
        /// </summary>
        static Dictionary<string, Action<string>> _loadConfs;
        /// <summary>
        /// Counts handlers that finished. It also rises when ParseText returns early on empty text,
        /// because the increment follows the call either way. Load resets it, and a file that fails
        /// to load never bumps it.
        /// </summary>
        static int _loadedCount;      
        /// <summary>
        /// The static constructor runs before the first use of any ConfLoader member, so TotalCount
        /// and the progress properties always see the full registry.
        /// </summary>
        static ConfLoader()
        {
            _loadConfs = new Dictionary<string, Action<string>>() 
            {  
                { "AchievementConfig.txt", text => { AchievementConfig.ParseText(text); ++_loadedCount;} },
                { "BattleScore.txt", text => { BattleScore.ParseText(text); ++_loadedCount;} },
                { "BuffConfig.txt", text => { BuffConfig.ParseText(text); ++_loadedCount;} },
                { "ClientTextConfig.txt", text => { ClientTextConfig.ParseText(text); ++_loadedCount;} },
                { "CreatePlayerConfig.txt", text => { CreatePlayerConfig.ParseText(text); ++_loadedCount;} },
                { "DesignationConfig.txt", text => { DesignationConfig.ParseText(text); ++_loadedCount;} },
                { "EndReward.txt", text => { EndReward.ParseText(text); ++_loadedCount;} },
                { "ErrorConfig.txt", text => { ErrorConfig.ParseText(text); ++_loadedCount;} },
                { "FoodConfig.txt", text => { FoodConfig.ParseText(text); ++_loadedCount;} },
                { "FoodPoolConfig.txt", text => { FoodPoolConfig.ParseText(text); ++_loadedCount;} },
                { "GameGroupConfig.txt", text => { GameGroupConfig.ParseText(text); ++_loadedCount;} },
                { "GameMapConfig.txt", text => { GameMapConfig.ParseText(text); ++_loadedCount;} },
                { "GiftCodeConfig.txt", text => { GiftCodeConfig.ParseText(text); ++_loadedCount;} },
                { "GlobalConfig.txt", text => { GlobalConfig.ParseText(text); ++_loadedCount;} },
                { "GradeConfig.txt", text => { GradeConfig.ParseText(text); ++_loadedCount;} },
                { "InstrumentConfig.txt", text => { InstrumentConfig.ParseText(text); ++_loadedCount;} },
                { "InstrumentMaxTakeCountConfig.txt", text => { InstrumentMaxTakeCountConfig.ParseText(text); ++_loadedCount;} },
                { "InstrumentMaxUseCountConfig.txt", text => { InstrumentMaxUseCountConfig.ParseText(text); ++_loadedCount;} },
                { "KillRank.txt", text => { KillRank.ParseText(text); ++_loadedCount;} },
                { "KillTipConfig.txt", text => { KillTipConfig.ParseText(text); ++_loadedCount;} },
                { "LevelConfig.txt", text => { LevelConfig.ParseText(text); ++_loadedCount;} },
                { "LevelUpConfig.txt", text => { LevelUpConfig.ParseText(text); ++_loadedCount;} },
                { "LoadingTips.txt", text => { LoadingTips.ParseText(text); ++_loadedCount;} },
                { "LoginPlatformConfig.txt", text => { LoginPlatformConfig.ParseText(text); ++_loadedCount;} },
                { "RandomName.txt", text => { RandomName.ParseText(text); ++_loadedCount;} },
                { "Robot.txt", text => { Robot.ParseText(text); ++_loadedCount;} },
                { "ShareConfig.txt", text => { ShareConfig.ParseText(text); ++_loadedCount;} },
                { "SkinConfig.txt", text => { SkinConfig.ParseText(text); ++_loadedCount;} },
            };
        }

        /// <summary>
        /// Number of registered files, fixed once the static constructor has run.
        /// </summary>
        public static int TotalCount { get { return _loadConfs.Count; } }
        public static int LoadedCount { get { return _loadedCount; } }
        /// <summary>
        /// Becomes true once every registered handler has run since the last Load. A missing file
        /// or a throwing parser keeps it false until Load is called again.
        /// </summary>
        public static bool IsAllLoaded { get { return _loadConfs.Count == _loadedCount; } }
        public static float LoadedPercent 
        { 
            get 
            { 
                // Returns the fraction of handlers done, from 0 to 1. For example, 7 of 28
                // registered files gives 7f / 28f = 0.25. An empty registry reports 1, so the
                // division by zero is never reached.
                return _loadConfs.Count == 0 ? 1 : (float)_loadedCount / (float)_loadConfs.Count;
            }
        }

        /// <summary>
        /// Requests every registered file but reports no progress itself, so callers watch
        /// LoadedCount or IsAllLoaded. Calling it again reparses each table, because ParseText
        /// clears the old rows first.
        /// </summary>
        public static void Load()
        {
            // Reset before the requests so that counts from an earlier Load do not add to this
            // one.
            _loadedCount = 0;
            
            foreach (KeyValuePair<string, Action<string>> kv in _loadConfs)
            {
                // Copied into locals declared inside the loop so each callback captures its own
                // name and handler. Under older C# rules, a captured foreach variable could make
                // every callback see the last entry.
                string name = kv.Key;
                Action<string> onLoaded = kv.Value;

                // The path is conf/ plus the file name, turned into a resource URL by
                // ResPath.GetResUrl. The first delegate handles the loaded bytes and the second
                // handles the not-found case.
                ResLoader.LoadRaw(ResPath.GetResUrl("conf/" + name),
                delegate(byte[] data) 
                {
                    // The stored bytes are decrypted with Constant.CONF_KEY before decoding. The
                    // plaintext must be UTF-8 text holding one JSON object per line, because that
                    // is what ParseText reads.
                    byte[] conData = EncryptHelper.DecryptDES(data, Constant.CONF_KEY);
                    string text = System.Text.Encoding.UTF8.GetString(conData);                  
                    onLoaded(text);
                },
                delegate(){
                    // Only logs the name. The count stays short, so IsAllLoaded does not turn true
                    // for this Load.
                    Logger.Error("cannot find configure, name=" + name);
                },
                null,
                null
                );
            }
        }
    }


    /// <summary>
    /// Row type for CreatePlayerConfig.txt. The private constructor means rows come only from
    /// ParseText. RandSkinIDs and RandIconIDs are arrays copied from JSON lists.
    /// </summary>
    public class CreatePlayerConfig
    {
        public Int32 Id;
        public Int32[] RandSkinIDs;
        public Int32[] RandIconIDs;
        public Int32 InitMoney;

        private CreatePlayerConfig() { }

        /// <summary>
        /// Holds rows by Id for lookup, while Arr holds the same row objects in file order. The
        /// public getters hand out the live collections, so a caller that modifies them changes the
        /// table for every reader.
        /// </summary>
        private static Dictionary<int, CreatePlayerConfig> _dic = new Dictionary<int, CreatePlayerConfig>();
        private static List<CreatePlayerConfig> _arr = new List<CreatePlayerConfig>();
        public static Dictionary<int, CreatePlayerConfig> Dic { get { return _dic; } }
        public static List<CreatePlayerConfig> Arr { get { return _arr; } }

        /// <summary>
        /// Parses one table's text. Each non-blank line must be a JSON object with every field read
        /// below. For example, a line with Id 1, RandSkinIDs [3,4] and InitMoney 100 becomes a row
        /// whose RandSkinIDs array has length 2.
        /// </summary>
        public static void ParseText(string text)
        {
            // Null or empty text keeps the previous rows, because the return comes before the
            // clear. Whitespace-only text instead clears both tables and adds nothing.
            if (text == null || text == string.Empty)
                return;
            // Clearing both collections first makes a second parse replace the rows rather than
            // append to them. If a later line throws, the tables keep only the rows parsed before
            // it.
            _dic.Clear();
            _arr.Clear();
            // ReadLine splits on \n, \r or \r\n and returns null at the end of the text, which
            // ends the loop.
            StringReader sr = new StringReader(text);
            string str = null;

            while ((str = sr.ReadLine()) != null)
            {
                // Skips blank or whitespace-only lines, including the empty line after a trailing
                // newline, instead of passing them to the JSON parser.
                if (string.IsNullOrEmpty(str.Trim()))
                    continue;
                // The cast expects the line to deserialize to a JSON object. A missing key makes
                // the indexer throw KeyNotFoundException.
                Dictionary<string, object> dic = (Dictionary<string, object>)Json.Deserialize(str);
                CreatePlayerConfig cfg = new CreatePlayerConfig();
                // An unboxing cast such as (Int32) needs the boxed value to be exactly that type.
                // The deserializer must therefore produce Int32 here, or InvalidCastException is
                // thrown.
                cfg.Id = (Int32)dic["Id"];

                // Each list element is unboxed into a new array sized to the list. An empty JSON
                // list gives a zero-length array, never null.
                List<object> tmpRandSkinIDs = (List<object>)dic["RandSkinIDs"];
                cfg.RandSkinIDs = new Int32[tmpRandSkinIDs.Count];
                for(int RandSkinIDsIdx = 0; RandSkinIDsIdx < tmpRandSkinIDs.Count; ++RandSkinIDsIdx)
                {
                    cfg.RandSkinIDs[RandSkinIDsIdx] = (Int32)tmpRandSkinIDs[RandSkinIDsIdx];
                }

                List<object> tmpRandIconIDs = (List<object>)dic["RandIconIDs"];
                cfg.RandIconIDs = new Int32[tmpRandIconIDs.Count];
                for(int RandIconIDsIdx = 0; RandIconIDsIdx < tmpRandIconIDs.Count; ++RandIconIDsIdx)
                {
                    cfg.RandIconIDs[RandIconIDsIdx] = (Int32)tmpRandIconIDs[RandIconIDsIdx];
                }

                cfg.InitMoney = (Int32)dic["InitMoney"];

                // Add throws ArgumentException on a repeated Id, which stops the parse and keeps
                // the rows read so far. Arr is appended only after the dictionary accepts the row,
                // so the two collections stay in step.
                _dic.Add(cfg.Id, cfg);
                _arr.Add(cfg);
            }
        }
    }


    /// <summary>
    /// Uses the same per-line parse as the other tables, with Des_desc stored already translated.
    /// </summary>
    public class DesignationConfig
    {
        public Int32 Id;
        public Int32 Des_type;
        public String Des_desc;

        private DesignationConfig() { }

        private static Dictionary<int, DesignationConfig> _dic = new Dictionary<int, DesignationConfig>();
        private static List<DesignationConfig> _arr = new List<DesignationConfig>();
        public static Dictionary<int, DesignationConfig> Dic { get { return _dic; } }
        public static List<DesignationConfig> Arr { get { return _arr; } }

        public static void ParseText(string text)
        {
            if (text == null || text == string.Empty)
                return;
            _dic.Clear();
            _arr.Clear();
            StringReader sr = new StringReader(text);
            string str = null;

            while ((str = sr.ReadLine()) != null)
            {
                if (string.IsNullOrEmpty(str.Trim()))
                    continue;
                Dictionary<string, object> dic = (Dictionary<string, object>)Json.Deserialize(str);
                DesignationConfig cfg = new DesignationConfig();
                cfg.Id = (Int32)dic["Id"];

                cfg.Des_type = (Int32)dic["Des_type"];

                // Translates with App.Language as it is at parse time. A later language change
                // shows up in Des_desc only after another parse.
                cfg.Des_desc = LocaleMgr.Translate((string)dic["Des_desc"], App.Language);

                _dic.Add(cfg.Id, cfg);
                _arr.Add(cfg);
            }
        }
    }


    /// <summary>
    /// Row for EndReward.txt. Tips is kept as the raw string, unlike the fields that the other
    /// tables pass through LocaleMgr.
    /// </summary>
    public class EndReward
    {
        public Int32 Id;
        public Int32 GameType;
        public String Tips;
        public Int32 Rank;
        public Int32[] Reward;

        private EndReward() { }

        private static Dictionary<int, EndReward> _dic = new Dictionary<int, EndReward>();
        private static List<EndReward> _arr = new List<EndReward>();
        public static Dictionary<int, EndReward> Dic { get { return _dic; } }
        public static List<EndReward> Arr { get { return _arr; } }

        public static void ParseText(string text)
        {
            if (text == null || text == string.Empty)
                return;
            _dic.Clear();
            _arr.Clear();
            StringReader sr = new StringReader(text);
            string str = null;

            while ((str = sr.ReadLine()) != null)
            {
                if (string.IsNullOrEmpty(str.Trim()))
                    continue;
                Dictionary<string, object> dic = (Dictionary<string, object>)Json.Deserialize(str);
                EndReward cfg = new EndReward();
                cfg.Id = (Int32)dic["Id"];

                cfg.GameType = (Int32)dic["GameType"];

                cfg.Tips = (string)dic["Tips"];

                cfg.Rank = (Int32)dic["Rank"];

                // Reward keeps the list's order and length. For example, [5,10,20] becomes a
                // three-element array holding those values.
                List<object> tmpReward = (List<object>)dic["Reward"];
                cfg.Reward = new Int32[tmpReward.Count];
                for(int RewardIdx = 0; RewardIdx < tmpReward.Count; ++RewardIdx)
                {
                    cfg.Reward[RewardIdx] = (Int32)tmpReward[RewardIdx];
                }

                _dic.Add(cfg.Id, cfg);
                _arr.Add(cfg);
            }
        }
    }


    /// <summary>
    /// Desc is stored as written, and only Value goes through LocaleMgr.
    /// </summary>
    public class ErrorConfig
    {
        public Int32 Id;
        public String Desc;
        public String Value;

        private ErrorConfig() { }

        private static Dictionary<int, ErrorConfig> _dic = new Dictionary<int, ErrorConfig>();
        private static List<ErrorConfig> _arr = new List<ErrorConfig>();
        public static Dictionary<int, ErrorConfig> Dic { get { return _dic; } }
        public static List<ErrorConfig> Arr { get { return _arr; } }

        public static void ParseText(string text)
        {
            if (text == null || text == string.Empty)
                return;
            _dic.Clear();
            _arr.Clear();
            StringReader sr = new StringReader(text);
            string str = null;

            while ((str = sr.ReadLine()) != null)
            {
                if (string.IsNullOrEmpty(str.Trim()))
                    continue;
                Dictionary<string, object> dic = (Dictionary<string, object>)Json.Deserialize(str);
                ErrorConfig cfg = new ErrorConfig();
                cfg.Id = (Int32)dic["Id"];

                cfg.Desc = (string)dic["Desc"];

                // Translated with the language that is current at parse time.
                cfg.Value = LocaleMgr.Translate((string)dic["Value"], App.Language);

                _dic.Add(cfg.Id, cfg);
                _arr.Add(cfg);
            }
        }
    }


    /// <summary>
    /// Row for FoodConfig.txt, mixing Int32, Single and string fields with three integer arrays.
    /// </summary>
    public class FoodConfig
    {
        public Int32 Id;
        public String Desc;
        public String Res_name;
        public Int32[] Res_color;
        public Single Radius;
        public Single C_radius;
        public Int32 ExpValue;
        public Int32 RandBuffCount;
        public Int32 LimitType;
        public Int32[] LimitGroupID;
        public Int32[] BuffID;
        public Single BuffTime;
        public Int32 LiveTime;

        private FoodConfig() { }

        private static Dictionary<int, FoodConfig> _dic = new Dictionary<int, FoodConfig>();
        private static List<FoodConfig> _arr = new List<FoodConfig>();
        public static Dictionary<int, FoodConfig> Dic { get { return _dic; } }
        public static List<FoodConfig> Arr { get { return _arr; } }

        public static void ParseText(string text)
        {
            if (text == null || text == string.Empty)
                return;
            _dic.Clear();
            _arr.Clear();
            StringReader sr = new StringReader(text);
            string str = null;

            while ((str = sr.ReadLine()) != null)
            {
                if (string.IsNullOrEmpty(str.Trim()))
                    continue;
                Dictionary<string, object> dic = (Dictionary<string, object>)Json.Deserialize(str);
                FoodConfig cfg = new FoodConfig();
                cfg.Id = (Int32)dic["Id"];

                cfg.Desc = (string)dic["Desc"];

                cfg.Res_name = (string)dic["Res_name"];

                List<object> tmpRes_color = (List<object>)dic["Res_color"];
                cfg.Res_color = new Int32[tmpRes_color.Count];
                for(int Res_colorIdx = 0; Res_colorIdx < tmpRes_color.Count; ++Res_colorIdx)
                {
                    cfg.Res_color[Res_colorIdx] = (Int32)tmpRes_color[Res_colorIdx];
                }

                // Single fields are unboxed the same way, so the deserializer must give a boxed
                // float for Radius, C_radius and BuffTime. A value boxed as any other type throws.
                cfg.Radius = (Single)dic["Radius"];

                cfg.C_radius = (Single)dic["C_radius"];

                cfg.ExpValue = (Int32)dic["ExpValue"];

                cfg.RandBuffCount = (Int32)dic["RandBuffCount"];

                cfg.LimitType = (Int32)dic["LimitType"];

                // LimitGroupID and BuffID are copied with the same element-wise loop as Res_color.
                // An absent key throws instead of producing an empty array.
                List<object> tmpLimitGroupID = (List<object>)dic["LimitGroupID"];
                cfg.LimitGroupID = new Int32[tmpLimitGroupID.Count];
                for(int LimitGroupIDIdx = 0; LimitGroupIDIdx < tmpLimitGroupID.Count; ++LimitGroupIDIdx)
                {
                    cfg.LimitGroupID[LimitGroupIDIdx] = (Int32)tmpLimitGroupID[LimitGroupIDIdx];
                }

                List<object> tmpBuffID = (List<object>)dic["BuffID"];
                cfg.BuffID = new Int32[tmpBuffID.Count];
                for(int BuffIDIdx = 0; BuffIDIdx < tmpBuffID.Count; ++BuffIDIdx)
                {
                    cfg.BuffID[BuffIDIdx] = (Int32)tmpBuffID[BuffIDIdx];
                }

                cfg.BuffTime = (Single)dic["BuffTime"];

                cfg.LiveTime = (Int32)dic["LiveTime"];

                _dic.Add(cfg.Id, cfg);
                _arr.Add(cfg);
            }
        }
    }


    /// <summary>
    /// Row for FoodPoolConfig.txt, where ItemIDs and ItemWeights are read as two separate lists.
    /// </summary>
    public class FoodPoolConfig
    {
        public Int32 Id;
        public String Description;
        public Int32 FreshNum;
        public Int32 FreshCD;
        public Int32[] ItemIDs;
        public Int32[] ItemWeights;

        private FoodPoolConfig() { }

        private static Dictionary<int, FoodPoolConfig> _dic = new Dictionary<int, FoodPoolConfig>();
        private static List<FoodPoolConfig> _arr = new List<FoodPoolConfig>();
        public static Dictionary<int, FoodPoolConfig> Dic { get { return _dic; } }
        public static List<FoodPoolConfig> Arr { get { return _arr; } }

        public static void ParseText(string text)
        {
            if (text == null || text == string.Empty)
                return;
            _dic.Clear();
            _arr.Clear();
            StringReader sr = new StringReader(text);
            string str = null;

            while ((str = sr.ReadLine()) != null)
            {
                if (string.IsNullOrEmpty(str.Trim()))
                    continue;
                Dictionary<string, object> dic = (Dictionary<string, object>)Json.Deserialize(str);
                FoodPoolConfig cfg = new FoodPoolConfig();
                cfg.Id = (Int32)dic["Id"];

                cfg.Description = (string)dic["Description"];

                cfg.FreshNum = (Int32)dic["FreshNum"];

                cfg.FreshCD = (Int32)dic["FreshCD"];

                List<object> tmpItemIDs = (List<object>)dic["ItemIDs"];
                cfg.ItemIDs = new Int32[tmpItemIDs.Count];
                for(int ItemIDsIdx = 0; ItemIDsIdx < tmpItemIDs.Count; ++ItemIDsIdx)
                {
                    cfg.ItemIDs[ItemIDsIdx] = (Int32)tmpItemIDs[ItemIDsIdx];
                }

                // Each array is sized from its own JSON list, so ItemIDs and ItemWeights have
                // equal lengths only if the file makes them equal.
                List<object> tmpItemWeights = (List<object>)dic["ItemWeights"];
                cfg.ItemWeights = new Int32[tmpItemWeights.Count];
                for(int ItemWeightsIdx = 0; ItemWeightsIdx < tmpItemWeights.Count; ++ItemWeightsIdx)
                {
                    cfg.ItemWeights[ItemWeightsIdx] = (Int32)tmpItemWeights[ItemWeightsIdx];
                }

                _dic.Add(cfg.Id, cfg);
                _arr.Add(cfg);
            }
        }
    }


    /// <summary>
    /// Row for GameGroupConfig.txt, where Tag is translated and Desc is kept raw.
    /// </summary>
    public class GameGroupConfig
    {
        public Int32 Id;
        public Int32 GameType;
        public Int32 SubType;
        public String Desc;
        public String Tag;
        public Int32 SkinID;

        private GameGroupConfig() { }

        private static Dictionary<int, GameGroupConfig> _dic = new Dictionary<int, GameGroupConfig>();
        private static List<GameGroupConfig> _arr = new List<GameGroupConfig>();
        public static Dictionary<int, GameGroupConfig> Dic { get { return _dic; } }
        public static List<GameGroupConfig> Arr { get { return _arr; } }

        public static void ParseText(string text)
        {
            if (text == null || text == string.Empty)
                return;
            _dic.Clear();
            _arr.Clear();
            StringReader sr = new StringReader(text);
            string str = null;

            while ((str = sr.ReadLine()) != null)
            {
                if (string.IsNullOrEmpty(str.Trim()))
                    continue;
                Dictionary<string, object> dic = (Dictionary<string, object>)Json.Deserialize(str);
                GameGroupConfig cfg = new GameGroupConfig();
                cfg.Id = (Int32)dic["Id"];

                cfg.GameType = (Int32)dic["GameType"];

                cfg.SubType = (Int32)dic["SubType"];

                cfg.Desc = (string)dic["Desc"];

                cfg.Tag = LocaleMgr.Translate((string)dic["Tag"], App.Language);

                cfg.SkinID = (Int32)dic["SkinID"];

                _dic.Add(cfg.Id, cfg);
                _arr.Add(cfg);
            }
        }
    }


    /// <summary>
    /// The widest row type in this file. Every listed field is required on each line, and
    /// Description is translated at parse time.
    /// </summary>
    public class GameMapConfig
    {
        public Int32 Id;
        public Int32 GameType;
        public Int32 SubType;
        public String Description;
        public Int32 LengthReward;
        public Int32 Width;
        public Int32 Height;
        public Int32 MaxPlayer;
        public Int32 GroupNum;
        public Int32 MaxMember;
        public Int32 InitResource;
        public Int32 PlayTime;
        public Int32 MaxResource;
        public Int32 MinResource;
        public Int32 FoodSpawnTime;
        public Single FoodSpawnRate;
        public Int32 NormalSpeed;
        public Int32 HasteSpeed;
        public Int32[] PoolID;

        private GameMapConfig() { }

        private static Dictionary<int, GameMapConfig> _dic = new Dictionary<int, GameMapConfig>();
        private static List<GameMapConfig> _arr = new List<GameMapConfig>();
        public static Dictionary<int, GameMapConfig> Dic { get { return _dic; } }
        public static List<GameMapConfig> Arr { get { return _arr; } }

        public static void ParseText(string text)
        {
            if (text == null || text == string.Empty)
                return;
            _dic.Clear();
            _arr.Clear();
            StringReader sr = new StringReader(text);
            string str = null;

            while ((str = sr.ReadLine()) != null)
            {
                if (string.IsNullOrEmpty(str.Trim()))
                    continue;
                Dictionary<string, object> dic = (Dictionary<string, object>)Json.Deserialize(str);
                GameMapConfig cfg = new GameMapConfig();
                cfg.Id = (Int32)dic["Id"];

                cfg.GameType = (Int32)dic["GameType"];

                cfg.SubType = (Int32)dic["SubType"];

                cfg.Description = LocaleMgr.Translate((string)dic["Description"], App.Language);

                cfg.LengthReward = (Int32)dic["LengthReward"];

                cfg.Width = (Int32)dic["Width"];

                cfg.Height = (Int32)dic["Height"];

                cfg.MaxPlayer = (Int32)dic["MaxPlayer"];

                cfg.GroupNum = (Int32)dic["GroupNum"];

                cfg.MaxMember = (Int32)dic["MaxMember"];

                cfg.InitResource = (Int32)dic["InitResource"];

                cfg.PlayTime = (Int32)dic["PlayTime"];

                cfg.MaxResource = (Int32)dic["MaxResource"];

                cfg.MinResource = (Int32)dic["MinResource"];

                cfg.FoodSpawnTime = (Int32)dic["FoodSpawnTime"];

                // FoodSpawnRate is the only Single field in this row, so its boxed value must be a
                // float.
                cfg.FoodSpawnRate = (Single)dic["FoodSpawnRate"];

                cfg.NormalSpeed = (Int32)dic["NormalSpeed"];

                cfg.HasteSpeed = (Int32)dic["HasteSpeed"];

                // PoolID becomes an integer array in list order, with zero length for an empty
                // list.
                List<object> tmpPoolID = (List<object>)dic["PoolID"];
                cfg.PoolID = new Int32[tmpPoolID.Count];
                for(int PoolIDIdx = 0; PoolIDIdx < tmpPoolID.Count; ++PoolIDIdx)
                {
                    cfg.PoolID[PoolIDIdx] = (Int32)tmpPoolID[PoolIDIdx];
                }

                _dic.Add(cfg.Id, cfg);
                _arr.Add(cfg);
            }
        }
    }


    /// <summary>
    /// ItemIDs and Quality are separate lists, each sized on its own, and Desc is translated.
    /// </summary>
    public class GiftCodeConfig
    {
        public Int32 Id;
        public Int32[] ItemIDs;
        public Int32[] Quality;
        public String Desc;

        private GiftCodeConfig() { }

        private static Dictionary<int, GiftCodeConfig> _dic = new Dictionary<int, GiftCodeConfig>();
        private static List<GiftCodeConfig> _arr = new List<GiftCodeConfig>();
        public static Dictionary<int, GiftCodeConfig> Dic { get { return _dic; } }
        public static List<GiftCodeConfig> Arr { get { return _arr; } }

        public static void ParseText(string text)
        {
            if (text == null || text == string.Empty)
                return;
            _dic.Clear();
            _arr.Clear();
            StringReader sr = new StringReader(text);
            string str = null;

            while ((str = sr.ReadLine()) != null)
            {
                if (string.IsNullOrEmpty(str.Trim()))
                    continue;
                Dictionary<string, object> dic = (Dictionary<string, object>)Json.Deserialize(str);
                GiftCodeConfig cfg = new GiftCodeConfig();
                cfg.Id = (Int32)dic["Id"];

                List<object> tmpItemIDs = (List<object>)dic["ItemIDs"];
                cfg.ItemIDs = new Int32[tmpItemIDs.Count];
                for(int ItemIDsIdx = 0; ItemIDsIdx < tmpItemIDs.Count; ++ItemIDsIdx)
                {
                    cfg.ItemIDs[ItemIDsIdx] = (Int32)tmpItemIDs[ItemIDsIdx];
                }

                List<object> tmpQuality = (List<object>)dic["Quality"];
                cfg.Quality = new Int32[tmpQuality.Count];
                for(int QualityIdx = 0; QualityIdx < tmpQuality.Count; ++QualityIdx)
                {
                    cfg.Quality[QualityIdx] = (Int32)tmpQuality[QualityIdx];
                }

                cfg.Desc = LocaleMgr.Translate((string)dic["Desc"], App.Language);

                _dic.Add(cfg.Id, cfg);
                _arr.Add(cfg);
            }
        }
    }


    /// <summary>
    /// Rows of Id, description and a Single Value, keyed by Id like the other tables.
    /// </summary>
    public class GlobalConfig
    {
        public Int32 Id;
        public String Desc;
        public Single Value;

        private GlobalConfig() { }

        private static Dictionary<int, GlobalConfig> _dic = new Dictionary<int, GlobalConfig>();
        private static List<GlobalConfig> _arr = new List<GlobalConfig>();
        public static Dictionary<int, GlobalConfig> Dic { get { return _dic; } }
        public static List<GlobalConfig> Arr { get { return _arr; } }

        public static void ParseText(string text)
        {
            if (text == null || text == string.Empty)
                return;
            _dic.Clear();
            _arr.Clear();
            StringReader sr = new StringReader(text);
            string str = null;

            while ((str = sr.ReadLine()) != null)
            {
                if (string.IsNullOrEmpty(str.Trim()))
                    continue;
                Dictionary<string, object> dic = (Dictionary<string, object>)Json.Deserialize(str);
                GlobalConfig cfg = new GlobalConfig();
                cfg.Id = (Int32)dic["Id"];

                cfg.Desc = (string)dic["Desc"];

                // Value is unboxed as Single, so even whole numbers must come out of the
                // deserializer as a boxed float.
                cfg.Value = (Single)dic["Value"];

                _dic.Add(cfg.Id, cfg);
                _arr.Add(cfg);
            }
        }
    }


    /// <summary>
    /// Rows of five integer fields, parsed with the same per-line JSON routine and the same
    /// duplicate-Id rule as the other tables.
    /// </summary>
    public class GradeConfig
    {
        public Int32 Id;
        public Int32 StepA;
        public Int32 StepB;
        public Int32 Star;
        public Int32 Scores;

        private GradeConfig() { }

        private static Dictionary<int, GradeConfig> _dic = new Dictionary<int, GradeConfig>();
        private static List<GradeConfig> _arr = new List<GradeConfig>();
        public static Dictionary<int, GradeConfig> Dic { get { return _dic; } }
        public static List<GradeConfig> Arr { get { return _arr; } }

        public static void ParseText(string text)
        {
            if (text == null || text == string.Empty)
                return;
            _dic.Clear();
            _arr.Clear();
            StringReader sr = new StringReader(text);
            string str = null;

            while ((str = sr.ReadLine()) != null)
            {
                if (string.IsNullOrEmpty(str.Trim()))
                    continue;
                Dictionary<string, object> dic = (Dictionary<string, object>)Json.Deserialize(str);
                GradeConfig cfg = new GradeConfig();
                cfg.Id = (Int32)dic["Id"];

                cfg.StepA = (Int32)dic["StepA"];

                cfg.StepB = (Int32)dic["StepB"];

                cfg.Star = (Int32)dic["Star"];

                cfg.Scores = (Int32)dic["Scores"];

                _dic.Add(cfg.Id, cfg);
                _arr.Add(cfg);
            }
        }
    }
}
