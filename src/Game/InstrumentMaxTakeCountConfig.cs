/*
 * Reads text with one JSON object per line into static tables of take-limit rows: Dic keyed by Id
 * and Arr in line order. Each non-empty call to ParseText clears both tables before refilling
 * them, and nothing is translated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.MiniJSON ;
namespace  Game 
{

public class InstrumentMaxTakeCountConfig
{
public int Id;
public int Ins_take_max;
public int Ins_lv;
private InstrumentMaxTakeCountConfig()
{
}
//-----------------------
private static Dictionary<int, InstrumentMaxTakeCountConfig> _dic = new Dictionary<int, InstrumentMaxTakeCountConfig>();
private static List<InstrumentMaxTakeCountConfig>   _arr = new List<InstrumentMaxTakeCountConfig>();
public static Dictionary<int, InstrumentMaxTakeCountConfig> Dic { get { return _dic; } }
public static List<InstrumentMaxTakeCountConfig> Arr { get { return _arr; } }
//------------------------
public static void ParseText(string text)
{
// Null or empty input leaves the previous tables untouched.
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
var InstrumentMaxTakeCountData = new InstrumentMaxTakeCountConfig();
// All three fields are unboxed with (int), so each JSON value must already be boxed as int, and a
// missing key throws.
InstrumentMaxTakeCountData.Id = (int)json["Id"];
InstrumentMaxTakeCountData.Ins_take_max = (int)json["Ins_take_max"];
InstrumentMaxTakeCountData.Ins_lv = (int)json["Ins_lv"];
// A repeated Id throws here, after earlier rows are in both tables but before this row reaches
// _arr.
_dic.Add(InstrumentMaxTakeCountData.Id, InstrumentMaxTakeCountData);
_arr.Add(InstrumentMaxTakeCountData);
}
}
}
}
