/*
 * Holds the widgets of one rank row, with its grade shown through a GradeTempRef; it has no logic.
 */
using Common.Res;
using Game;
using UnityEngine;
using UnityEngine.UI;

public class RankTempRef : MonoBehaviour
{
    public Image BG;
    public Image IconImg;
    public Text RankTxt;
    public Text Name;
    public Text Text1;
    public Text Text2;
    public GradeTempRef Grade;
}
