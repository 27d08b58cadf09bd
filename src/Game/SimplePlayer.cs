/*
 * A profile snapshot of another player, filled from a SimplePlayerWrap by Parse. Only the follow,
 * fan and like counts and the followed and blacklisted flags have setters, so those can be updated
 * locally after Parse. The other fields change only through another Parse call.
 */
namespace Game
{
    public class SimplePlayer
    {
        private string _uid;
        private string _uname;
        private int _iconID;
        /// <summary>
        /// Cast from the wrap's integer in Parse with no range check, so an unknown number still
        /// becomes a Gender value.
        /// </summary>
        private Gender _gender;
        private int _constellation;
        /// <summary>
        /// Taken from the wrap's LoginState.
        /// </summary>
        private bool _isOnline;
        /// <summary>
        /// Grade, icon and constellation are plain integers copied from the wrap.
        /// </summary>
        private int _grade;
        private int _followCount;
        private int _fansCount;
        private int _likeCount;
        private int _againstCount;
        /// <summary>
        /// Both times are copied as raw long values, in whatever unit the wrap supplies.
        /// </summary>
        private long _relationTime;
        private long _lastLoginTime;
        private bool _isFollowed;
        private bool _isBlacked;

        public string UID
        {
            get { return _uid; }
        }

        public string UName
        {
            get { return _uname; }
        }

        public int IconID
        {
            get { return _iconID; }
        }

        public Gender Gender
        {
            get { return _gender; }
        }

        public int Constellation
        {
            get { return _constellation; }
        }

        public bool IsOnline
        {
            get { return _isOnline; }
        }

        public int Grade
        {
            get { return _grade; }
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
        }

        public long RelationTime
        {
            get { return _relationTime; }
        }

        public long LastLoginTime
        {
            get { return _lastLoginTime; }
        }

        public bool IsFollowed
        {
            get { return _isFollowed; }
            set { _isFollowed = value; }
        }

        public bool IsBlacked
        {
            get { return _isBlacked; }
            set { _isBlacked = value; }
        }

        /// <summary>
        /// Overwrites every field, including counts and flags changed through setters since the
        /// last Parse. The follow count comes from the wrap's FollowsCount, and the blacklist flag
        /// from IsBlacklist.
        /// </summary>
        public void Parse(SimplePlayerWrap wrap)
        {
            _uid = wrap.UID;
            _uname = wrap.UserName;
            _iconID = wrap.IconID;
            _gender = (Gender)wrap.Gender;
            _constellation = wrap.Constellation;
            _isOnline = wrap.LoginState;
            _grade = wrap.Grade;
            _fansCount = wrap.FansCount;
            _followCount = wrap.FollowsCount;
            _likeCount = wrap.LikeCount;
            _againstCount = wrap.AgainstCount;
            _relationTime = wrap.RelationTime;
            _lastLoginTime = wrap.LastLoginTime;
            _isFollowed = wrap.IsFollow;
            _isBlacked = wrap.IsBlacklist;
        }
    }
}
