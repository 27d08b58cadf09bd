/*
 * Reads Robot rows from text holding one JSON object per line into static tables: Dic keyed by Id
 * and Arr in line order. ParseText clears and rebuilds both on every non-empty call. Scalars are
 * unboxed directly, and each JSON list is copied element by element into a new float[] or int[],
 * so the rows keep no reference to the deserializer's lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.MiniJSON ;
namespace  Game 
{

public class Robot
{
public int Id;
public int AlterRanger;
public float AvoidRate;
public int SpecialMoveRate;
public float[] SpecialMoveProba;
public int ResRanger;
public int[] SkinGroup;
public int[] RandomTitle;
private Robot()
{
}
//-----------------------
private static Dictionary<int, Robot> _dic = new Dictionary<int, Robot>();
private static List<Robot>   _arr = new List<Robot>();
public static Dictionary<int, Robot> Dic { get { return _dic; } }
public static List<Robot> Arr { get { return _arr; } }
//------------------------
public static void ParseText(string text)
{
// Skipping the Clear calls on null or empty text keeps the robots loaded earlier.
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
var RobotData = new Robot();
RobotData.Id = (int)json["Id"];
RobotData.AlterRanger = (int)json["AlterRanger"];
// AvoidRate must be boxed as float; an int or double from the deserializer makes this unboxing
// cast throw.
RobotData.AvoidRate = (float)json["AvoidRate"];
RobotData.SpecialMoveRate = (int)json["SpecialMoveRate"];
//SpecialMoveProba
var  SpecialMoveProba = (List<object>)json["SpecialMoveProba"];
RobotData.SpecialMoveProba = new float[SpecialMoveProba.Count];
for(var i0=0;i0<SpecialMoveProba.Count;i0++)
{
RobotData.SpecialMoveProba[i0]=(float)SpecialMoveProba[i0];
}
RobotData.ResRanger = (int)json["ResRanger"];
//SkinGroup
var  SkinGroup = (List<object>)json["SkinGroup"];
RobotData.SkinGroup = new int[SkinGroup.Count];
for(var i0=0;i0<SkinGroup.Count;i0++)
{
// Each element is unboxed individually, so one element of the wrong type throws partway through
// the line.
RobotData.SkinGroup[i0]=(int)SkinGroup[i0];
}
//RandomTitle
var  RandomTitle = (List<object>)json["RandomTitle"];
RobotData.RandomTitle = new int[RandomTitle.Count];
for(var i0=0;i0<RandomTitle.Count;i0++)
{
RobotData.RandomTitle[i0]=(int)RandomTitle[i0];
}
// A duplicate Id throws before the row reaches _arr.
_dic.Add(RobotData.Id, RobotData);
_arr.Add(RobotData);
}
}
}
}
