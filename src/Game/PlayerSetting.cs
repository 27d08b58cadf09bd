/*
 * A static store of player options, saved accounts and the server list. Each option setter updates
 * its field and writes through to PlayerPrefs, storing booleans as 1 or 0. LoadSetting reads all
 * options back and rebuilds the account list, so it must run before the getters reflect saved
 * values. SetLastAccountInfo keeps accounts in most-recent-first order and saves their UIDs.
 * SetServerInfos replaces the server list and chooses a default server.
 */
using System;
using System.Collections.Generic;
using Common.OSS;
using UnityEngine;

namespace Game
{
    public class PlayerSetting
    {
        /// <summary>
        /// These are defaults only until LoadSetting runs, which then overwrites every option,
        /// including this mode.
        /// </summary>
        private static ControlMode _controlMode = ControlMode.ARROW_MODE;
        private static bool _musicClosed = false;
        private static bool _soundClosed = false;
        private static bool _showNameClosed = false;
        private static bool _showAchieveClosed = false;
        private static bool _attentionClosed = false;
        private static bool _attentionChatClosed = false;
        private static bool _voiceClosed = false;
        private static bool _attentionInfoClosed = false;
        private static bool _useLeftSpdUp = false;
        
        public static bool MusicClosed
        {
            get { return _musicClosed; }
            set 
            {
                _musicClosed = value;
                // Stored as 1 for closed and 0 for open; LoadSetting treats any nonzero value as
                // closed.
                PlayerPrefs.SetInt(PrefDefs.MUSIC_CLOSED, value ? 1 : 0);
            }
        }

        public static bool SoundClosed
        {
            get { return _soundClosed; }
            set
            {
                _soundClosed = value;
                PlayerPrefs.SetInt(PrefDefs.SOUND_CLOSED, value ? 1 : 0);
            }
        }

        public static bool ShowNameClosed
        {
            get { return _showNameClosed; }
            set
            {
                _showNameClosed = value;
                PlayerPrefs.SetInt(PrefDefs.SHOW_NAME_CLOSED, value ? 1 : 0);
            }
        }

        public static bool ShowAchieveClosed
        {
            get { return _showAchieveClosed; }
            set
            {
                _showAchieveClosed = value;
                PlayerPrefs.SetInt(PrefDefs.SHOW_ACHIEVE_CLOSED, value ? 1 : 0);
            }
        }

        public static bool AttentionClosed
        {
            get { return _attentionClosed; }
            set { _attentionClosed = value;
                PlayerPrefs.SetInt(PrefDefs.ATTENTION_CLOSED, value ? 1 : 0);
            }
        }

        public static bool AttentionChatClosed
        {
            get { return _attentionChatClosed; }
            set
            {
                _attentionChatClosed = value; 
                PlayerPrefs.SetInt(PrefDefs.ATTENTION_CHAT_CLOSED, value ? 1 : 0);
            }
        }

        public static bool VoiceClosed
        {
            get { return _voiceClosed; }
            set
            {
                _voiceClosed = value; 
                PlayerPrefs.SetInt(PrefDefs.VOICE_CLOSED, value ? 1 : 0);
            }
        }

        public static bool AttentionInfoClosed
        {
            get { return _attentionInfoClosed; }
            set
            {
                _attentionInfoClosed = value; 
                PlayerPrefs.SetInt(PrefDefs.ATTENTION_INFO_CLOSED, value ? 1 : 0);
            }
        }

        public static ControlMode ControlMode
        {
            get { return _controlMode; }
            set
            {
                _controlMode = value;
                // Stored as the enum's integer value and cast back in LoadSetting.
                PlayerPrefs.SetInt(PrefDefs.CONTROL_MODE, (int)_controlMode);
            }
        }

        public static bool UseLeftSpdUp
        {
            get { return _useLeftSpdUp; }
            set { _useLeftSpdUp = value;
            PlayerPrefs.SetInt(PrefDefs.LEFT_SPDUP, value ? 1 : 0);
            }
        }
        #region 用户账号
        /// <summary>
        /// Most recent first, and at most 8 entries after SetLastAccountInfo.
        /// </summary>
        private static List<AccountInfo> _accountInfos = new List<AccountInfo>(8);
        /// <summary>
        /// The first account read by LoadSetting, or the one last passed to SetLastAccountInfo.
        /// </summary>
        private static AccountInfo _lastAccountInfo = null;

        public static List<AccountInfo> AccountInfos
        {
            get { return _accountInfos; }
        }

        public static AccountInfo LastAccountInfo
        {
            get { return _lastAccountInfo; }
        }
        #endregion
        #region 服务器
        private static List<ServerInfo> _serverInfos = new List<ServerInfo>();
        private static ServerInfo _lastServerInfo = null;

        public static List<ServerInfo> ServerInfos
        {
            get { return _serverInfos; }
        }

        public static ServerInfo LastServerInfo
        {
            get { return _lastServerInfo; }
            set { _lastServerInfo = value; }
        }
        #endregion
        public static void LoadSetting()
        {
            #region 玩家操作设置
            // PlayerPrefs returns 0 for a missing key, so a first run gets (ControlMode)0 and
            // every flag set to false.
            _controlMode = (ControlMode)PlayerPrefs.GetInt(PrefDefs.CONTROL_MODE);
            _useLeftSpdUp = PlayerPrefs.GetInt(PrefDefs.LEFT_SPDUP) == 0 ? false : true;
            #endregion
            #region 消息设置
            _musicClosed = PlayerPrefs.GetInt(PrefDefs.MUSIC_CLOSED) == 0 ? false : true;
            _soundClosed = PlayerPrefs.GetInt(PrefDefs.SOUND_CLOSED) == 0 ? false : true;
            _showNameClosed = PlayerPrefs.GetInt(PrefDefs.SHOW_NAME_CLOSED) == 0 ? false : true;
            _showAchieveClosed = PlayerPrefs.GetInt(PrefDefs.SHOW_ACHIEVE_CLOSED) == 0 ? false : true;
            _attentionClosed = PlayerPrefs.GetInt(PrefDefs.ATTENTION_CLOSED) == 0 ? false : true;
            _attentionInfoClosed = PlayerPrefs.GetInt(PrefDefs.ATTENTION_INFO_CLOSED) == 0 ? false : true;
            _attentionChatClosed = PlayerPrefs.GetInt(PrefDefs.ATTENTION_CHAT_CLOSED) == 0 ? false : true;
            _voiceClosed = PlayerPrefs.GetInt(PrefDefs.VOICE_CLOSED) == 0 ? false : true;
            #endregion
            #region 账号服务器设置
            // Cleared first so that calling LoadSetting again does not duplicate accounts.
            _accountInfos.Clear();
            _lastAccountInfo = null;
            // Comma-separated UIDs, in the order SetLastAccountInfo wrote them.
            string s = PlayerPrefs.GetString(PrefDefs.ACCOUNT_UIDS);
            if (!string.IsNullOrEmpty(s))
            {
                string[] uids = s.Split(',');
                for (int i = 0; i < uids.Length; i++)
                {
                    // UIDs whose info cannot be loaded (null) are skipped, and the first one that
                    // loads becomes the last account.
                    AccountInfo info = AccountInfo.LoadAccountInfo(uids[i]);
                    if (info != null)
                    {
                        _accountInfos.Add(info);
                        if (_lastAccountInfo == null)
                        {
                            _lastAccountInfo = info;
                        }
                    }
                }//end for
            }
            #endregion
        }

        /// <summary>
        /// Moves info to the front: with accounts A, B, C and info B, the list becomes B, A, C. Any
        /// existing entry with the same UID is dropped, and the list is cut to 8 entries, so a
        /// ninth distinct account pushes out the oldest.
        /// </summary>
        public static void SetLastAccountInfo(AccountInfo info)
        {
            List<AccountInfo> accountInfos = new List<AccountInfo>(8);
            accountInfos.Add(info);
            //UID 
            for (int i = 0; i < _accountInfos.Count; i++)
            {
                if (_accountInfos[i].UID == info.UID)
                {
                    continue;
                }

                accountInfos.Add(_accountInfos[i]);
                // The count includes info itself, so at most seven older accounts are kept.
                if (accountInfos.Count >= 8)
                {
                    break;
                }
            }
            _accountInfos.Clear();
            _accountInfos.AddRange(accountInfos);
            // Only the given account is saved here; the UID string below records the order.
            info.Save();
            //Save UIDs
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < _accountInfos.Count; i++)
            {
                sb.Append(_accountInfos[i].UID);
                // Commas go only between items, giving for example B,A,C with no trailing comma,
                // which LoadSetting splits back.
                if (i < _accountInfos.Count - 1)
                {
                    sb.Append(',');
                }
            }
            PlayerPrefs.SetString(PrefDefs.ACCOUNT_UIDS, sb.ToString());
            //Last
            _lastAccountInfo = info;
        }

        /// <summary>
        /// A linear search that returns the first server with that ID, or null if none matches.
        /// </summary>
        public static ServerInfo GetServerInfo(string serverID)
        {
            for (int i = 0; i < _serverInfos.Count; i++)
            {
                if (_serverInfos[i].ID == serverID)
                {
                    return _serverInfos[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the contents of the existing list, so the object returned by ServerInfos stays
        /// the same. The list passed in must not be empty, because index 0 is read when no server
        /// is recommended.
        /// </summary>
        public static void SetServerInfos(List<ServerInfo> serverInfos)
        {
            _serverInfos.Clear();
            _serverInfos.AddRange(serverInfos);
            ServerInfo selectedServer = null;
            for (int i = 0; i < _serverInfos.Count; i++)
            {
                // The null check keeps the earliest recommended server rather than the last one.
                if (selectedServer == null && _serverInfos[i].State == ServerState.RECOMMAND)
                {
                    selectedServer = _serverInfos[i];
                }
            }
            if (selectedServer == null)
            {
                selectedServer = _serverInfos[0];
            }
            // This overrides any LastServerInfo set earlier.
            _lastServerInfo = selectedServer;
        }
    }
}
