/*
 * A read-only summary of one fight record: nickname, map, rank, kills, deaths, survival time and
 * score.
 */
namespace Game
{
    public class RecordInfo
    {
        private string _nickName;
        private int _mapID;
        private int _rank;
        private int _kill;
        private int _die;
        /// <summary>
        /// Kept as the integer the wrap supplies, with no unit conversion.
        /// </summary>
        private int _liveTime;
        private int _score;

        public string NickName
        {
            get { return _nickName; }
        }
        public int Rank
        {
            get { return _rank; }
        }
        public int Kill
        {
            get { return _kill; }
        }
        public int Die
        {
            get { return _die; }
        }
        public int LiveTime
        {
            get { return _liveTime; }
        }
        public int Score
        {
            get { return _score; }
        }
        public int MapID
        {
            get { return _mapID; }
        }
        /// <summary>
        /// The only way to set the fields. Each call overwrites all seven from the wrap, copying
        /// the values as they are.
        /// </summary>
        public void ParseWrap(FightRecordWrap frw)
        {
            _nickName = frw.NickName;
            _rank = frw.Rank;
            _kill = frw.Kill;
            _die = frw.Die;
            _liveTime = frw.LiveTime;
            _score = frw.Score;
            _mapID = frw.MapID;
        }
    }
}
