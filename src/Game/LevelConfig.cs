/*
 * Loads LevelConfig rows from text with one JSON object per line into static tables, Dic by Id and
 * Arr in line order, rebuilt on each non-empty ParseText call. The rows mix int and float fields,
 * and each is unboxed directly from the deserialized object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.MiniJSON ;
namespace  Game 
{

public class LevelConfig
{
public int Id;
public int Node;
public float Radius;
public int Length;
public int Effect;
public float Range;
public float SpdEx;
public float MaxAngle;
public int LostNum;
public int LostExp;
private LevelConfig()
{
}
//-----------------------
private static Dictionary<int, LevelConfig> _dic = new Dictionary<int, LevelConfig>();
private static List<LevelConfig>   _arr = new List<LevelConfig>();
public static Dictionary<int, LevelConfig> Dic { get { return _dic; } }
public static List<LevelConfig> Arr { get { return _arr; } }
//------------------------
public static void ParseText(string text)
{
// Skipping null or empty input before the Clear calls keeps previously parsed levels available.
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
if (string.IsNullOrEmpty(line.Trim()))
continue;
object data = Json.Deserialize(line);
Dictionary<string, object> json = (Dictionary<string, object>)data;
var LevelData = new LevelConfig();
LevelData.Id = (int)json["Id"];
LevelData.Node = (int)json["Node"];
// (float) is an unboxing cast, so it throws if the deserializer boxed this value as an int or a
// double; the JSON type must match exactly.
LevelData.Radius = (float)json["Radius"];
LevelData.Length = (int)json["Length"];
LevelData.Effect = (int)json["Effect"];
LevelData.Range = (float)json["Range"];
LevelData.SpdEx = (float)json["SpdEx"];
LevelData.MaxAngle = (float)json["MaxAngle"];
// LostNum and LostExp must be boxed ints, or parsing throws here.
LevelData.LostNum = (int)json["LostNum"];
LevelData.LostExp = (int)json["LostExp"];
// A duplicate Id throws, and the rows already parsed remain.
_dic.Add(LevelData.Id, LevelData);
_arr.Add(LevelData);
}
}
}
}
