/*
 * Tallies kills and deaths for one group. The ID is fixed at construction, and both counts start
 * at zero and are set directly by callers.
 */
namespace Game
{
    public class GroupInfo
    {
        private int _groupID;
        private int _killCount;
        private int _deadCount;

        public GroupInfo(int groupID)
        {
            _groupID = groupID;
        }

        public int ID
        {
            get { return _groupID; }
        }

        public int Kill
        {
            get { return _killCount; }
            set { _killCount = value; }
        }

        public int Dead
        {
            get { return _deadCount; }
            set { _deadCount = value; }
        }
    }
}
