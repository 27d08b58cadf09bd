/*
 * Read-only view of one achievement or daily task. ParseWrap fills it from an AchievementWrap, and
 * Player's reward checks query it.
 */
namespace Game
{
    public class AchievementInfo
    {
        private int _AchievementId;
        private int _AchievementType;
        private AchievementStatuEnum _State;
        private int _AchievementScore;
        private AchievementTaskTypeEnum _AchievementTasktype;

        public AchievementInfo()
        {
        }

        public int AchievementId
        {
            get { return _AchievementId; }
        }

        public int AchievementType
        {
            get { return _AchievementType; }
        }

        public AchievementStatuEnum AchievementState
        {
            get {
                return _State;
            }
        }

        public int AchievementScore
        {
            get { return _AchievementScore; }
        }

        public AchievementTaskTypeEnum TaskType
        {
            get { return _AchievementTasktype; }
        }

        /// <summary>
        /// Integer states map to the enum with ONGING as the fallback. Any state other than
        /// FINISHED or GOTTEN, including unknown values, becomes ONGING. Likewise, any task type
        /// other than ACHIEVEMENT becomes DAILY, so an unexpected code such as 7 is treated as a
        /// daily task.
        /// </summary>
        public void ParseWrap(AchievementWrap acw)
        {
            _AchievementId = acw.AchId;
            _AchievementType = acw.AchType;
            _AchievementScore = acw.AchScore;
            if (acw.AchState == (int)AchievementStatuEnum.FINISHED)
            {
                _State = AchievementStatuEnum.FINISHED;
            }
            else if (acw.AchState == (int)AchievementStatuEnum.GOTTEN)
			{
                _State = AchievementStatuEnum.GOTTEN;
			}
            else
			{
                _State = AchievementStatuEnum.ONGING;
			}

            if (acw.TaskType == (int)AchievementTaskTypeEnum.ACHIEVEMENT)
			{
                _AchievementTasktype = AchievementTaskTypeEnum.ACHIEVEMENT;
			}
            else
			{
                _AchievementTasktype = AchievementTaskTypeEnum.DAILY;
			}
        }
    }
}
