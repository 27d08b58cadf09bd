/*
 * Snapshot of one player's row in a match ranking, with no setters. Every value is copied from a
 * MatchRankWrap by ParseWrap, and until then the default constructor leaves all fields at their
 * defaults.
 */
namespace Game
{
    public class MatchRankInfo
    {
        private string _uid;
        private int _icon;
        private string _name;
        private int _rank;
        private int _kill;
        private int _maxLength;
        private int _maxKill;
        private int _groupID;
        private bool _canFollow;
        
        public MatchRankInfo()
        {
        }
        public string UID
        {
            get { return _uid; }
        }
        public int Icon
        {
            get { return _icon; }
        }
        public string Name
        {
            get
            {
                return _name;
            }
        }
        public int Rank { get { return _rank; } }
        public int Kill { get { return _kill; } }

        public int MaxLength { get { return _maxLength; } }
        public int MaxKill { get { return _maxKill; } }
        public int GroupID{ get { return _groupID; } }
        public bool CanFollow { get { return _canFollow; } }

        /// <summary>
        /// Overwrites every field at once, so calling it again on the same object replaces the
        /// whole row rather than merging with it.
        /// </summary>
        public void ParseWrap(MatchRankWrap pw)
        {
            _uid = pw.UID;
            _icon = pw.IconID;
            _name = pw.Name;
            _rank = pw.Rank;
            _kill = pw.Kill;
            _maxKill = pw.MaxKill;
            _maxLength = pw.MaxLength;
            _groupID = pw.GroupID;
            _canFollow = pw.CanFollow;
        }
    }
}
