/*
 * Writes a grade into levelTxt, either bare or after label text 82, and leaves the text unchanged
 * for grades missing from GradeConfig.
 */
using Common.Res;
using Game;
using UnityEngine;
using UnityEngine.UI;

public class GradeTempRef : MonoBehaviour
{
    public Text levelTxt;

    public void RefreshGrade(int grade)
    {
        if (!Game.GradeConfig.Dic.ContainsKey(grade))
            return;
        levelTxt.text = string.Empty+grade;
    }

    public void RefreshGradeAndTitle(int grade)
    {
        if (!Game.GradeConfig.Dic.ContainsKey(grade))
            return;
        levelTxt.text = ClientTextConfig.Dic[82].Value + ":" + grade;
    }
}
