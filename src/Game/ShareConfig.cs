/*
 * Turns text with one JSON object per line into static ShareConfig tables, keyed by Id in Dic and
 * in line order in Arr. ParseText rebuilds both on each non-empty call. Text and Title pass
 * through LocaleMgr for App.Language at parse time, while Desc and Titleurl stay as read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.MiniJSON ;
namespace  Game 
{

public class ShareConfig
{
public int Id;
public string Desc;
public string Text;
public string Title;
public string Titleurl;
private ShareConfig()
{
}
//-----------------------
private static Dictionary<int, ShareConfig> _dic = new Dictionary<int, ShareConfig>();
private static List<ShareConfig>   _arr = new List<ShareConfig>();
public static Dictionary<int, ShareConfig> Dic { get { return _dic; } }
public static List<ShareConfig> Arr { get { return _arr; } }
//------------------------
public static void ParseText(string text)
{
// Null or empty input returns before Clear, so earlier tables survive.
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
var ShareData = new ShareConfig();
// Id must be a boxed int, and every listed key must exist or the indexer throws.
ShareData.Id = (int)json["Id"];
ShareData.Desc = (string)json["Desc"];
//Text
ShareData.Text =(string)json["Text"];
// The translated value overwrites the raw one, so the stored text is fixed to the language current
// during parsing.
ShareData.Text =LocaleMgr.Translate(ShareData.Text,App.Language);
//Title
ShareData.Title =(string)json["Title"];
ShareData.Title =LocaleMgr.Translate(ShareData.Title,App.Language);
ShareData.Titleurl = (string)json["Titleurl"];
// Add throws on a repeated Id.
_dic.Add(ShareData.Id, ShareData);
_arr.Add(ShareData);
}
}
}
}
