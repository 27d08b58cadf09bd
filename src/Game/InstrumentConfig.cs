/*
 * Loads instrument definitions from text that holds one JSON object per line into two static
 * tables: Dic keyed by Id and Arr in line order. ParseText is the only place entries are created,
 * since the constructor is private. It clears both tables and refills them, passing Ins_title and
 * Ins_desc through LocaleMgr for the App.Language current at parse time. A later language change
 * therefore needs another parse. JSON lists become new float[] and int[] arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.MiniJSON ;
namespace  Game 
{

public class InstrumentConfig
{
public int Id;
public int Ins_type;
public int Ins_subtype;
public string Ins_title;
public float[] Ins_param;
public int Ins_max_num;
public string Ins_desc;
public int Ins_score;
public int Ins_buy_type;
public int Ins_gold;
public int Ins_cool_time;
public int[] Ins_gamescene;
private InstrumentConfig()
{
}
//-----------------------
private static Dictionary<int, InstrumentConfig> _dic = new Dictionary<int, InstrumentConfig>();
private static List<InstrumentConfig>   _arr = new List<InstrumentConfig>();
public static Dictionary<int, InstrumentConfig> Dic { get { return _dic; } }
public static List<InstrumentConfig> Arr { get { return _arr; } }
//------------------------
public static void ParseText(string text)
{
// Null or empty text returns before the tables are cleared, so the tables from an earlier parse
// stay as they were.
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
// Blank and whitespace-only lines are skipped. Any other line must deserialize to a
// Dictionary<string, object>, or the cast throws.
if (string.IsNullOrEmpty(line.Trim()))
continue;
object data = Json.Deserialize(line);
Dictionary<string, object> json = (Dictionary<string, object>)data;
var InstrumentData = new InstrumentConfig();
// Each (int) or (float) here is an unboxing cast, which succeeds only when the deserializer boxed
// exactly that type. A missing key throws KeyNotFoundException.
InstrumentData.Id = (int)json["Id"];
InstrumentData.Ins_type = (int)json["Ins_type"];
InstrumentData.Ins_subtype = (int)json["Ins_subtype"];
//Ins_title
InstrumentData.Ins_title =(string)json["Ins_title"];
InstrumentData.Ins_title =LocaleMgr.Translate(InstrumentData.Ins_title,App.Language);
//Ins_param
var  Ins_param = (List<object>)json["Ins_param"];
InstrumentData.Ins_param = new float[Ins_param.Count];
for(var i0=0;i0<Ins_param.Count;i0++)
{
// An empty JSON list gives a zero-length array, not null.
InstrumentData.Ins_param[i0]=(float)Ins_param[i0];
}
InstrumentData.Ins_max_num = (int)json["Ins_max_num"];
//Ins_desc
InstrumentData.Ins_desc =(string)json["Ins_desc"];
InstrumentData.Ins_desc =LocaleMgr.Translate(InstrumentData.Ins_desc,App.Language);
InstrumentData.Ins_score = (int)json["Ins_score"];
InstrumentData.Ins_buy_type = (int)json["Ins_buy_type"];
InstrumentData.Ins_gold = (int)json["Ins_gold"];
InstrumentData.Ins_cool_time = (int)json["Ins_cool_time"];
//Ins_gamescene
var  Ins_gamescene = (List<object>)json["Ins_gamescene"];
InstrumentData.Ins_gamescene = new int[Ins_gamescene.Count];
for(var i0=0;i0<Ins_gamescene.Count;i0++)
{
InstrumentData.Ins_gamescene[i0]=(int)Ins_gamescene[i0];
}
// Add throws on a duplicate Id. Because _dic is filled first, that row never reaches _arr, and
// rows from earlier lines stay loaded.
_dic.Add(InstrumentData.Id, InstrumentData);
_arr.Add(InstrumentData);
}
}
}
}
