/*
 * A mutable ranking entry for one snake: name, group, skin, length, rank, kills, deaths, score and
 * icon, filled from a RankWrap.
 */
namespace Game
{
    public class RankInfo
    {
        /// <summary>
        /// Not set by ParseWrap; callers assign it through SnakeID.
        /// </summary>
        private int _snakeID;
        private string _name;
        private int _groupID;
        private int _skinID;
        private int _length;
        /// <summary>
        /// Rank and the other counts are plain integers with no range check; whatever the wrap
        /// holds is kept.
        /// </summary>
        private int _rank;
        private int _kill;
        private int _dead;
        private int _score;
        private int _icon;
        
        public int SnakeID
        {
            get { return _snakeID; }
            set { _snakeID = value; }
        }
        
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        
        public int GroupID
        {
            get { return _groupID; }
            set { _groupID = value; }
        }
        
        public int SkinID
        {
            get { return _skinID; }
            set { _skinID = value; }
        }
        
        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }
        
        public int Rank
        {
            get { return _rank; }
            set { _rank = value; }
        }
        
        public int Kill
        {
            get { return _kill; }
            set { _kill = value; }
        }
        
        public int Dead
        {
            get { return _dead; }
            set { _dead = value; }
        }
        
        public int Score
        {
            get { return _score; }
            set { _score = value; }
        }
        
        public int Icon
        {
            get { return _icon; }
            set { _icon = value; }
        }
        
        /// <summary>
        /// Copies every field except the snake ID from the wrap, overwriting earlier values, and
        /// takes the icon from the wrap's IconID. The wrap must not be null.
        /// </summary>
        public void ParseWrap(RankWrap pw)
        {
            _name = pw.Name;
            _groupID = pw.GroupID;
            _skinID = pw.SkinID;
            _length = pw.Length;
            _rank = pw.Rank;
            _kill = pw.Kill;
            _dead = pw.Dead;
            _score = pw.Score;
            _icon = pw.IconID;
        }
    }
}
