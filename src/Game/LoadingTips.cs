/*
 * Fills static LoadingTips tables, keyed by Id in Dic and in line order in Arr, from text that
 * holds one JSON object per line. Value passes through LocaleMgr for App.Language at parse time,
 * and Desc is kept as read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.MiniJSON ;
namespace  Game 
{

public class LoadingTips
{
public int Id;
public string Desc;
public string Value;
private LoadingTips()
{
}
//-----------------------
private static Dictionary<int, LoadingTips> _dic = new Dictionary<int, LoadingTips>();
private static List<LoadingTips>   _arr = new List<LoadingTips>();
public static Dictionary<int, LoadingTips> Dic { get { return _dic; } }
public static List<LoadingTips> Arr { get { return _arr; } }
//------------------------
public static void ParseText(string text)
{
// Returning before Clear means null or empty text never wipes loaded tips.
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
var LoadingTipsData = new LoadingTips();
// Id must be a boxed int, and a missing key throws KeyNotFoundException.
LoadingTipsData.Id = (int)json["Id"];
LoadingTipsData.Desc = (string)json["Desc"];
//Value
LoadingTipsData.Value =(string)json["Value"];
// The stored Value is already translated, so a language switch needs another parse.
LoadingTipsData.Value =LocaleMgr.Translate(LoadingTipsData.Value,App.Language);
// Duplicate Ids throw here.
_dic.Add(LoadingTipsData.Id, LoadingTipsData);
_arr.Add(LoadingTipsData);
}
}
}
}
