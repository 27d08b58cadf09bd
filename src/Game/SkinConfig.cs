/*
 * Builds static SkinConfig tables, Dic by Id and Arr in line order, from text with one JSON object
 * per line, replacing both on each non-empty ParseText call. Desc is translated through LocaleMgr
 * for the App.Language current at parse time. Body, SpdUpColor and TextColor lists are copied into
 * new string[] and int[] arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.MiniJSON ;
namespace  Game 
{

public class SkinConfig
{
public int Id;
public int Sort;
public int Quality;
public string Desc;
public bool Visible;
public int MoneyType;
public int Price;
public int PriceBase;
public int ValidTime;
public int UnlockLv;
public string Bundle;
public string Head;
public string[] Body;
public int LoopIdx;
public int[] SpdUpColor;
public int[] TextColor;
private SkinConfig()
{
}
//-----------------------
private static Dictionary<int, SkinConfig> _dic = new Dictionary<int, SkinConfig>();
private static List<SkinConfig>   _arr = new List<SkinConfig>();
public static Dictionary<int, SkinConfig> Dic { get { return _dic; } }
public static List<SkinConfig> Arr { get { return _arr; } }
//------------------------
public static void ParseText(string text)
{
// Null or empty text keeps the previously parsed skins because the return comes before Clear.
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
var SkinData = new SkinConfig();
SkinData.Id = (int)json["Id"];
SkinData.Sort = (int)json["Sort"];
SkinData.Quality = (int)json["Quality"];
//Desc
SkinData.Desc =(string)json["Desc"];
SkinData.Desc =LocaleMgr.Translate(SkinData.Desc,App.Language);
// (bool) is an unboxing cast, so Visible must be a JSON true or false; any other type throws.
SkinData.Visible = (bool)json["Visible"];
SkinData.MoneyType = (int)json["MoneyType"];
SkinData.Price = (int)json["Price"];
SkinData.PriceBase = (int)json["PriceBase"];
SkinData.ValidTime = (int)json["ValidTime"];
SkinData.UnlockLv = (int)json["UnlockLv"];
SkinData.Bundle = (string)json["Bundle"];
SkinData.Head = (string)json["Head"];
//Body
var  Body = (List<object>)json["Body"];
SkinData.Body = new string[Body.Count];
for(var i0=0;i0<Body.Count;i0++)
{
// String elements that are JSON null become null entries in the array rather than throwing.
SkinData.Body[i0]=(string)Body[i0];
}
SkinData.LoopIdx = (int)json["LoopIdx"];
//SpdUpColor
var  SpdUpColor = (List<object>)json["SpdUpColor"];
SkinData.SpdUpColor = new int[SpdUpColor.Count];
for(var i0=0;i0<SpdUpColor.Count;i0++)
{
// Each color element must be boxed as int, and an empty list yields a zero-length array.
SkinData.SpdUpColor[i0]=(int)SpdUpColor[i0];
}
//TextColor
var  TextColor = (List<object>)json["TextColor"];
SkinData.TextColor = new int[TextColor.Count];
for(var i0=0;i0<TextColor.Count;i0++)
{
SkinData.TextColor[i0]=(int)TextColor[i0];
}
// A duplicate Id throws here, leaving the rows parsed so far loaded and this one in neither table.
_dic.Add(SkinData.Id, SkinData);
_arr.Add(SkinData);
}
}
}
}
