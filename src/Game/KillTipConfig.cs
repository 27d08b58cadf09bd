/*
 * Turns text with one JSON object per line into static KillTipConfig tables, keyed by Id in Dic
 * and in line order in Arr. Only Desc passes through LocaleMgr, for the App.Language current at
 * parse time; Name, Icon and Sound are stored exactly as read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.MiniJSON ;
namespace  Game 
{

public class KillTipConfig
{
public int Id;
public string Name;
public string Icon;
public string Sound;
public string Desc;
private KillTipConfig()
{
}
//-----------------------
private static Dictionary<int, KillTipConfig> _dic = new Dictionary<int, KillTipConfig>();
private static List<KillTipConfig>   _arr = new List<KillTipConfig>();
public static Dictionary<int, KillTipConfig> Dic { get { return _dic; } }
public static List<KillTipConfig> Arr { get { return _arr; } }
//------------------------
public static void ParseText(string text)
{
// Null or empty text leaves the earlier tables in place because the return comes before Clear.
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
var KillTipData = new KillTipConfig();
// The (string) casts accept a JSON null as null, but Id must be a boxed int or the cast throws.
KillTipData.Id = (int)json["Id"];
KillTipData.Name = (string)json["Name"];
KillTipData.Icon = (string)json["Icon"];
KillTipData.Sound = (string)json["Sound"];
//Desc
KillTipData.Desc =(string)json["Desc"];
// The translated text replaces the raw value, so showing another language needs another parse.
KillTipData.Desc =LocaleMgr.Translate(KillTipData.Desc,App.Language);
// Add throws on a repeated Id before the row is appended to _arr.
_dic.Add(KillTipData.Id, KillTipData);
_arr.Add(KillTipData);
}
}
}
}
