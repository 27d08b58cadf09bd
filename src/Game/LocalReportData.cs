/*
 * Holds a game result and, through Resend, sends its fields over App.RPC as a client-game report,
 * in this fixed order.
 */
namespace Game
{
	/// <summary>
	/// 本地模式不重登以这个类来模拟UIMain里面函数调用
	/// </summary>
	public class LocalReportData
	{
		public string name;
		public short mapID;
		public short selfRank;
		public short killCount;
		public short deadCount;
		public int liveTime;
		public int selfScore;

		public void Resend()
		{
			App.RPC.Send(ServerGSCmdsCodes.REPROT_CLIENTGAME, name, mapID, selfRank, killCount, deadCount, liveTime, selfScore);
		}
	}
}
