/*
 * Key names for Unity's PlayerPrefs store. AccountInfo appends a uid to ACCOUNT_PREFIX so each
 * account gets its own entry; for example, uid 42 is stored under ACCOUNT_42.
 */
namespace Game
{
    public class PrefDefs
    {
        public const string ACCOUNT_PREFIX = "ACCOUNT_";
        public const string SHOT_URL = "SHOT_URL";
        public const string LAST_SERVER_INFO = "LAST_SERVER_INFO";
        public const string ACCOUNT_UIDS = "ACCOUNT_UIDS";
        public const string CONTROL_MODE = "CONTROL_MODE";
        public const string MUSIC_CLOSED = "MUSIC_CLOSED";
        public const string SOUND_CLOSED = "SOUND_CLOSED";
        public const string SHOW_NAME_CLOSED = "SHOW_NAME_CLOSED";
        public const string SHOW_ACHIEVE_CLOSED = "SHOW_ACHIEVE_CLOSED";
        public const string LEFT_SPDUP = "LEFT_SPDUP";
		public const string ATTENTION_CLOSED = "ATTENTION_CLOSED";
        public const string ATTENTION_CHAT_CLOSED = "ATTENTION_CHAT_CLOSED";
        public const string VOICE_CLOSED = "VOICE_CLOSED";
		public const string ATTENTION_INFO_CLOSED = "ATTENTION_INFO_CLOSED";
    }
}
