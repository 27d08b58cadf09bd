/*
 * Parses login platform rows from text with one JSON object per line into static tables, Dic by Id
 * and Arr in line order. Each non-empty ParseText call replaces both tables, and only Desc is
 * translated through LocaleMgr.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.MiniJSON ;
namespace  Game 
{

public class LoginPlatformConfig
{
public int Id;
public string Name;
public string Desc;
private LoginPlatformConfig()
{
}
//-----------------------
private static Dictionary<int, LoginPlatformConfig> _dic = new Dictionary<int, LoginPlatformConfig>();
private static List<LoginPlatformConfig>   _arr = new List<LoginPlatformConfig>();
public static Dictionary<int, LoginPlatformConfig> Dic { get { return _dic; } }
public static List<LoginPlatformConfig> Arr { get { return _arr; } }
//------------------------
public static void ParseText(string text)
{
// Null or empty input keeps the tables from the last successful parse because Clear is skipped.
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
var LoginPlatformData = new LoginPlatformConfig();
// Id is unboxed as int, and Name is kept exactly as the JSON holds it.
LoginPlatformData.Id = (int)json["Id"];
LoginPlatformData.Name = (string)json["Name"];
//Desc
LoginPlatformData.Desc =(string)json["Desc"];
// Desc is translated once here using the current App.Language.
LoginPlatformData.Desc =LocaleMgr.Translate(LoginPlatformData.Desc,App.Language);
// Add throws if two lines share an Id, leaving earlier rows loaded.
_dic.Add(LoginPlatformData.Id, LoginPlatformData);
_arr.Add(LoginPlatformData);
}
}
}
}
