/*
 * Loads RandomName rows from text with one JSON object per line into static tables, keyed by Id in
 * Dic and in line order in Arr. The three name columns are stored as read, with no LocaleMgr call,
 * so picking among them is left to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.MiniJSON ;
namespace  Game 
{

public class RandomName
{
public int Id;
public string PlayerName;
public string PlayerNameTw;
public string PlayerNameEn;
private RandomName()
{
}
//-----------------------
private static Dictionary<int, RandomName> _dic = new Dictionary<int, RandomName>();
private static List<RandomName>   _arr = new List<RandomName>();
public static Dictionary<int, RandomName> Dic { get { return _dic; } }
public static List<RandomName> Arr { get { return _arr; } }
//------------------------
public static void ParseText(string text)
{
// Null or empty text returns early and keeps the previous names.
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
// Whitespace-only lines are skipped rather than passed to the deserializer.
if (string.IsNullOrEmpty(line.Trim()))
continue;
object data = Json.Deserialize(line);
Dictionary<string, object> json = (Dictionary<string, object>)data;
var RandomNameData = new RandomName();
// A missing column throws KeyNotFoundException, so every line needs all four keys.
RandomNameData.Id = (int)json["Id"];
RandomNameData.PlayerName = (string)json["PlayerName"];
RandomNameData.PlayerNameTw = (string)json["PlayerNameTw"];
RandomNameData.PlayerNameEn = (string)json["PlayerNameEn"];
// A repeated Id throws because Dictionary.Add does not overwrite.
_dic.Add(RandomNameData.Id, RandomNameData);
_arr.Add(RandomNameData);
}
}
}
}
