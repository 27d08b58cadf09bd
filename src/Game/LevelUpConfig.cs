/*
 * Reads text with one JSON object per line into static LevelUpConfig tables: Dic keyed by Id and
 * Arr in line order. ParseText rebuilds both on each non-empty call. Only Content goes through
 * LocaleMgr, while Title and Unlock_icon keep their raw text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.MiniJSON ;
namespace  Game 
{

public class LevelUpConfig
{
public int Id;
public string Title;
public string Content;
public int Unlock_type;
public string Unlock_icon;
public int Level;
private LevelUpConfig()
{
}
//-----------------------
private static Dictionary<int, LevelUpConfig> _dic = new Dictionary<int, LevelUpConfig>();
private static List<LevelUpConfig>   _arr = new List<LevelUpConfig>();
public static Dictionary<int, LevelUpConfig> Dic { get { return _dic; } }
public static List<LevelUpConfig> Arr { get { return _arr; } }
//------------------------
public static void ParseText(string text)
{
// Null or empty input returns before anything is cleared, so earlier tables persist.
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
var LevelUpData = new LevelUpConfig();
// Unlock_type, Level and Id are unboxed as int, so any other boxed type throws.
LevelUpData.Id = (int)json["Id"];
LevelUpData.Title = (string)json["Title"];
//Content
LevelUpData.Content =(string)json["Content"];
// Content is translated for the language current at this moment and then stored, so it does not
// follow later language changes.
LevelUpData.Content =LocaleMgr.Translate(LevelUpData.Content,App.Language);
LevelUpData.Unlock_type = (int)json["Unlock_type"];
LevelUpData.Unlock_icon = (string)json["Unlock_icon"];
LevelUpData.Level = (int)json["Level"];
// A repeated Id makes Add throw before _arr gets this row.
_dic.Add(LevelUpData.Id, LevelUpData);
_arr.Add(LevelUpData);
}
}
}
}
