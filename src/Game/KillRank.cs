/*
 * Parses text with one JSON object per line into KillRank rows held statically in Dic, keyed by
 * Id, and in Arr, in line order. Every field is an int read directly from the JSON, and each
 * non-empty ParseText call rebuilds both tables from scratch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.MiniJSON ;
namespace  Game 
{

public class KillRank
{
public int Id;
public int MapId;
public int Rank;
public int Reward1;
public int Number1;
public int Reward2;
public int Number2;
private KillRank()
{
}
//-----------------------
private static Dictionary<int, KillRank> _dic = new Dictionary<int, KillRank>();
private static List<KillRank>   _arr = new List<KillRank>();
public static Dictionary<int, KillRank> Dic { get { return _dic; } }
public static List<KillRank> Arr { get { return _arr; } }
//------------------------
public static void ParseText(string text)
{
// Empty or null input returns early without clearing, so older data survives.
if (text == null || text == string.Empty)
{
return;
}
_dic.Clear();
_arr.Clear();
StringReader reader = new StringReader(text);
string line = null;
while ((line = reader.ReadLine()) != null)
{
// Lines holding only whitespace are ignored, so trailing newlines in the text are harmless.
if (string.IsNullOrEmpty(line.Trim()))
continue;
object data = Json.Deserialize(line);
Dictionary<string, object> json = (Dictionary<string, object>)data;
var KillRankData = new KillRank();
// Each field must be present and boxed as int, or the indexer or cast throws and parsing stops at
// this line.
KillRankData.Id = (int)json["Id"];
KillRankData.MapId = (int)json["MapId"];
KillRankData.Rank = (int)json["Rank"];
KillRankData.Reward1 = (int)json["Reward1"];
KillRankData.Number1 = (int)json["Number1"];
KillRankData.Reward2 = (int)json["Reward2"];
KillRankData.Number2 = (int)json["Number2"];
// Duplicate Ids throw here because Add does not overwrite.
_dic.Add(KillRankData.Id, KillRankData);
_arr.Add(KillRankData);
}
}
}
}
