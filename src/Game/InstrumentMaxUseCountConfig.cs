/*
 * Builds static tables of use-limit rows from text holding one JSON object per line, indexed by Id
 * in Dic and kept in line order in Arr. Each non-empty call to ParseText replaces both tables, and
 * no field is translated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.MiniJSON ;
namespace  Game 
{

public class InstrumentMaxUseCountConfig
{
public int Id;
public int Ins_use_max;
public int Ins_lv;
private InstrumentMaxUseCountConfig()
{
}
//-----------------------
private static Dictionary<int, InstrumentMaxUseCountConfig> _dic = new Dictionary<int, InstrumentMaxUseCountConfig>();
private static List<InstrumentMaxUseCountConfig>   _arr = new List<InstrumentMaxUseCountConfig>();
public static Dictionary<int, InstrumentMaxUseCountConfig> Dic { get { return _dic; } }
public static List<InstrumentMaxUseCountConfig> Arr { get { return _arr; } }
//------------------------
public static void ParseText(string text)
{
// Returning here skips the Clear calls, so null or empty text keeps whatever a previous parse
// loaded.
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
var InstrumentMaxUseCountData = new InstrumentMaxUseCountConfig();
// These are unboxing casts, so a value the deserializer boxed as any type other than int throws
// InvalidCastException.
InstrumentMaxUseCountData.Id = (int)json["Id"];
InstrumentMaxUseCountData.Ins_use_max = (int)json["Ins_use_max"];
InstrumentMaxUseCountData.Ins_lv = (int)json["Ins_lv"];
// Dictionary.Add rejects a repeated Id with an exception, leaving earlier rows loaded and this row
// absent from both tables.
_dic.Add(InstrumentMaxUseCountData.Id, InstrumentMaxUseCountData);
_arr.Add(InstrumentMaxUseCountData);
}
}
}
}
