/*
 * Serializes game message payloads to and from a Packet. In each wrapper, Decode reads fields in
 * exactly the order that its Encode writes them, so the two methods must change together. Arrays
 * go on the wire as a short count followed by the elements. A null array is written as count 0, so
 * it decodes back as an empty array rather than null. Nested wrappers, such as a food's position
 * or the match rank entries, are written inline by calling their own Encode and Decode on the same
 * packet.
 */
using Common.Net.Simple;

namespace Game
{
	public class DesignationWrap : IWrapper
	{
		public int DesId;

		public void Decode(Packet pck)
		{
			DesId = pck.GetInt();
		}

		public void Encode(Packet pck)
		{
			pck.PutInt(DesId);
		}
	}

	/// <summary>
	/// The layout is a string, three shorts, two ints and then a short. There is no count or marker
	/// to check against, so sender and reader must agree on this exact sequence.
	/// </summary>
	public class FightRecordWrap : IWrapper
	{
		public string NickName;
		public short Rank;
		public short Kill;
		public short Die;
		public int LiveTime;
		public int Score;
		public short MapID;

		public void Decode(Packet pck)
		{
			NickName = pck.GetString();
			Rank = pck.GetShort();
			Kill = pck.GetShort();
			Die = pck.GetShort();
			LiveTime = pck.GetInt();
			Score = pck.GetInt();
			MapID = pck.GetShort();
		}

		public void Encode(Packet pck)
		{
			pck.PutString(NickName);
			pck.PutShort(Rank);
			pck.PutShort(Kill);
			pck.PutShort(Die);
			pck.PutInt(LiveTime);
			pck.PutInt(Score);
			pck.PutShort(MapID);
		}
	}
	public class FoodArrWrap : IWrapper
	{
		public FoodWrap[] Foods;
		/// <summary>
		/// Allocates the array from the leading short count, then decodes each FoodWrap in turn
		/// from the same packet. A count of 0 gives an empty array, and a negative count makes the
		/// array allocation throw.
		/// </summary>
		public void Decode(Packet pck)
		{
			Foods = new FoodWrap[pck.GetShort()];
			for (int i = 0; i < this.Foods.Length; i++)
			{
				this.Foods[i] = new FoodWrap();
				this.Foods[i].Decode(pck);
			}
		}

		public void Encode(Packet pck)
		{
			if (Foods == null)
			{
				pck.PutShort(0);
			}
			else
			{
				// The cast keeps only 16 bits, so the count round-trips only for arrays of at most
				// 32767 elements; the same limit applies to every array count in these wrappers.
				pck.PutShort((short)Foods.Length);
				for (int i = 0; i < Foods.Length; ++i)
				{
					// Each element is encoded directly, so every slot must hold a FoodWrap.
					Foods[i].Encode(pck);
				}
			}
		}
	}
	public class FoodWrap : IWrapper
	{
		public int Uid;
		public short Id;
		public Vector2Wrap Pos;
		public short Res;

		public void Decode(Packet pck)
		{
			Uid = pck.GetInt();
			Id = pck.GetShort();
			// Pos is always replaced by a fresh Vector2Wrap before decoding, so an instance set
			// earlier is not reused.
			Pos = new Vector2Wrap();
			Pos.Decode(pck);
			Res = pck.GetShort();
		}

		public void Encode(Packet pck)
		{
			pck.PutInt(Uid);
			pck.PutShort(Id);
			// Pos must be set before encoding. It sits between Id and Res on the wire.
			Pos.Encode(pck);
			pck.PutShort(Res);
		}
	}
	/// <summary>
	/// Carries three short arrays, each sent with its own count. Decode reads the three
	/// independently, so nothing forces their lengths to match.
	/// </summary>
	public class GroupKillWrap : IWrapper
	{
		public short[] GroupID;
		public short[] Kill;
		public short[] Death;

		public void Decode(Packet pck)
		{
			GroupID = new short[pck.GetShort()];
			for (int i = 0; i < GroupID.Length; i++)
			{
				GroupID[i] = pck.GetShort();
			}
			Kill = new short[pck.GetShort()];
			for (int i = 0; i < Kill.Length; i++)
			{
				Kill[i] = pck.GetShort();
			}
			Death = new short[pck.GetShort()];
			for (int i = 0; i < Death.Length; i++)
			{
				Death[i] = pck.GetShort();
			}
		}

		public void Encode(Packet pck)
		{
			if (GroupID == null)
			{
				pck.PutShort(0);
			}
			else
			{
				pck.PutShort((short)GroupID.Length);
				for (int i = 0; i < GroupID.Length; ++i)
				{
					pck.PutShort(GroupID[i]);
				}
			}
			if (Kill == null)
			{
				pck.PutShort(0);
			}
			else
			{
				pck.PutShort((short)Kill.Length);
				for (int i = 0; i < Kill.Length; ++i)
				{
					pck.PutShort(Kill[i]);
				}
			}
			if (Death == null)
			{
				pck.PutShort(0);
			}
			else
			{
				pck.PutShort((short)Death.Length);
				for (int i = 0; i < Death.Length; ++i)
				{
					pck.PutShort(Death[i]);
				}
			}
		}
	}
	public class InstrumentWrap : IWrapper
	{
		public int Id;
		public int Count;

		public void Decode(Packet pck)
		{
			Id = pck.GetInt();
			Count = pck.GetInt();
		}

		public void Encode(Packet pck)
		{
			pck.PutInt(Id);
			pck.PutInt(Count);
		}
	}

	public class MatchAbortWrap : IWrapper
	{
		public string KillerName;
		public int LiveTime;
		public int Length;
		public int HistoryLength;
		public int[] KillTipIDs;
		public int[] KillTipCounts;
		public int AwardCoin;
		public int AwardScore;

		/// <summary>
		/// Each array count is read with GetShort, but the elements are read with GetInt. For
		/// example, two tips arrive as the count 2 followed by two ints.
		/// </summary>
		public void Decode(Packet pck)
		{
			KillerName = pck.GetString();
			LiveTime = pck.GetInt();
			Length = pck.GetInt();
			HistoryLength = pck.GetInt();
			// KillTipIDs and KillTipCounts each carry their own count, so decoding does not
			// require them to be the same length.
			KillTipIDs = new int[pck.GetShort()];
			for (int i = 0; i < KillTipIDs.Length; i++)
			{
				KillTipIDs[i] = pck.GetInt();
			}
			KillTipCounts = new int[pck.GetShort()];
			for (int i = 0; i < KillTipCounts.Length; i++)
			{
				KillTipCounts[i] = pck.GetInt();
			}
			AwardCoin = pck.GetInt();
			AwardScore = pck.GetInt();
		}

		public void Encode(Packet pck)
		{
			pck.PutString(KillerName);
			pck.PutInt(LiveTime);
			pck.PutInt(Length);
			pck.PutInt(HistoryLength);
			if (KillTipIDs == null)
			{
				pck.PutShort(0);
			}
			else
			{
				pck.PutShort((short)KillTipIDs.Length);
				for (int i = 0; i < KillTipIDs.Length; ++i)
				{
					pck.PutInt(KillTipIDs[i]);
				}
			}
			if (KillTipCounts == null)
			{
				pck.PutShort(0);
			}
			else
			{
				pck.PutShort((short)KillTipCounts.Length);
				for (int i = 0; i < KillTipCounts.Length; ++i)
				{
					pck.PutInt(KillTipCounts[i]);
				}
			}
			pck.PutInt(AwardCoin);
			pck.PutInt(AwardScore);
		}
	}

	/// <summary>
	/// This layout is also embedded inside MatchResultWrap's rank list, so adding or reordering a
	/// field here shifts every field that MatchResultWrap reads after that list.
	/// </summary>
	public class MatchRankWrap : IWrapper
	{
		public string UID;
		public string Name;
		public short IconID;
		public short Rank;
		public short Kill;
		public int MaxLength;
		public short MaxKill;
		public short GroupID;
		public bool CanFollow;
		public void Decode(Packet pck)
		{
			UID = pck.GetString();
			Name = pck.GetString();
			IconID = pck.GetShort();
			Rank = pck.GetShort();
			Kill = pck.GetShort();
			MaxLength = pck.GetInt();
			MaxKill = pck.GetShort();
			GroupID = pck.GetShort();
			CanFollow = pck.GetBool();
		}
		public void Encode(Packet pck)
		{
			pck.PutString(UID);
			pck.PutString(Name);
			pck.PutShort(IconID);
			pck.PutShort(Rank);
			pck.PutShort(Kill);
			pck.PutInt(MaxLength);
			pck.PutShort(MaxKill);
			pck.PutShort(GroupID);
			pck.PutBool(CanFollow);
		}
	}
	public class MatchResultWrap : IWrapper
	{
		public int Length;
		public int MaxLength;
		public int HistoryLength;
		public int Rank;
		public int Kill;
		public int MaxKill;
		public int[] KillTipIDs;
		public int[] KillTipCounts;
		public int AwardCoin;
		public int AwardScore;
		public MatchRankWrap[] MatchRank;
		public int GroupKillRank;
		public int[] ExAwardItemID;
		public int[] ExAwardItemCnt;

		/// <summary>
		/// The sequence is six ints, two int arrays, two award ints, a nested MatchRankWrap list,
		/// GroupKillRank and then two more int arrays.
		/// </summary>
		public void Decode(Packet pck)
		{
			Length = pck.GetInt();
			MaxLength = pck.GetInt();
			HistoryLength = pck.GetInt();
			Rank = pck.GetInt();
			Kill = pck.GetInt();
			MaxKill = pck.GetInt();
			KillTipIDs = new int[pck.GetShort()];
			for (int i = 0; i < KillTipIDs.Length; i++)
			{
				KillTipIDs[i] = pck.GetInt();
			}
			KillTipCounts = new int[pck.GetShort()];
			for (int i = 0; i < KillTipCounts.Length; i++)
			{
				KillTipCounts[i] = pck.GetInt();
			}
			AwardCoin = pck.GetInt();
			AwardScore = pck.GetInt();
			MatchRank = new MatchRankWrap[pck.GetShort()];
			for (int i = 0; i < MatchRank.Length; i++)
			{
				MatchRank[i] = new MatchRankWrap();
				// Each rank entry consumes its own strings and fields before the next one starts.
				// GroupKillRank can therefore only be read once every entry has been decoded.
				MatchRank[i].Decode(pck);
			}
			GroupKillRank = pck.GetInt();
			ExAwardItemID = new int[pck.GetShort()];
			for (int i = 0; i < ExAwardItemID.Length; i++)
			{
				ExAwardItemID[i] = pck.GetInt();
			}
			ExAwardItemCnt = new int[pck.GetShort()];
			for (int i = 0; i < ExAwardItemCnt.Length; i++)
			{
				ExAwardItemCnt[i] = pck.GetInt();
			}
		}

		public void Encode(Packet pck)
		{
			pck.PutInt(Length);
			pck.PutInt(MaxLength);
			pck.PutInt(HistoryLength);
			pck.PutInt(Rank);
			pck.PutInt(Kill);
			pck.PutInt(MaxKill);
			if (KillTipIDs == null)
			{
				pck.PutShort(0);
			}
			else
			{
				pck.PutShort((short)KillTipIDs.Length);
				for (int i = 0; i < KillTipIDs.Length; ++i)
				{
					pck.PutInt(KillTipIDs[i]);
				}
			}
			if (KillTipCounts == null)
			{
				pck.PutShort(0);
			}
			else
			{
				pck.PutShort((short)KillTipCounts.Length);
				for (int i = 0; i < KillTipCounts.Length; ++i)
				{
					pck.PutInt(KillTipCounts[i]);
				}
			}
			pck.PutInt(AwardCoin);
			pck.PutInt(AwardScore);
			if (MatchRank == null)
			{
				pck.PutShort(0);
			}
			else
			{
				pck.PutShort((short)MatchRank.Length);
				for (int i = 0; i < MatchRank.Length; ++i)
				{
					MatchRank[i].Encode(pck);
				}
			}
			pck.PutInt(GroupKillRank);
			if (ExAwardItemID == null)
			{
				pck.PutShort(0);
			}
			else
			{
				pck.PutShort((short)ExAwardItemID.Length);
				for (int i = 0; i < ExAwardItemID.Length; ++i)
				{
					pck.PutInt(ExAwardItemID[i]);
				}
			}
			if (ExAwardItemCnt == null)
			{
				pck.PutShort(0);
			}
			else
			{
				pck.PutShort((short)ExAwardItemCnt.Length);
				for (int i = 0; i < ExAwardItemCnt.Length; ++i)
				{
					pck.PutInt(ExAwardItemCnt[i]);
				}
			}
		}
	}

	/// <summary>
	/// Keys and values travel as two separate arrays: all strings first, then all longs. Decode
	/// does not check that the two counts agree.
	/// </summary>
	public class PlayerDataWrap : IWrapper
	{
		public string[] DataKey;
		public long[] DataValue;

		public void Decode(Packet pck)
		{
			DataKey = new string[pck.GetShort()];
			for (int i = 0; i < DataKey.Length; i++)
			{
				DataKey[i] = pck.GetString();
			}
			DataValue = new long[pck.GetShort()];
			for (int i = 0; i < DataValue.Length; i++)
			{
				DataValue[i] = pck.GetLong();
			}
		}

		public void Encode(Packet pck)
		{
			if (DataKey == null)
			{
				pck.PutShort(0);
			}
			else
			{
				pck.PutShort((short)DataKey.Length);
				for (int i = 0; i < DataKey.Length; ++i)
				{
					pck.PutString(DataKey[i]);
				}
			}
			if (DataValue == null)
			{
				pck.PutShort(0);
			}
			else
			{
				pck.PutShort((short)DataValue.Length);
				for (int i = 0; i < DataValue.Length; ++i)
				{
					pck.PutLong(DataValue[i]);
				}
			}
		}
	}
}
