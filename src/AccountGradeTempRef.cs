/*
 * Shows a player's grade and its progress: the grade number with a label from ClientTextConfig, a
 * slider with progress inside the current grade, and an optional score/target text. Grades missing
 * from GradeConfig leave the widget unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;
using Common.Res;

public class AccountGradeTempRef : MonoBehaviour {

	public Text levelTxt;
    public Slider valueSld;
    public Text number;

    public void RefreshGrade(int grade, float score)
    {
        if (!GradeConfig.Dic.ContainsKey(grade))
            return;
        var gradeConf = GradeConfig.Dic[grade];
        levelTxt.text = ClientTextConfig.Dic[82].Value + ":" + grade;
        // With no next grade this is treated as the top grade, so the slider is full and the text
        // shows the target twice.
        if (!GradeConfig.Dic.ContainsKey(grade + 1))
        {
            valueSld.value = 1;
            if (number != null)
            {
                number.text = string.Format("{0}/{1}", gradeConf.Scores, gradeConf.Scores);
            }
        }
        else
        {
            // Progress is measured from the previous grade's Scores. With previous 100, current
            // 300 and score 200, the slider reads (200-100)/(300-100) = 0.5. With no previous
            // grade it counts from zero.
            if (GradeConfig.Dic.ContainsKey(grade - 1))
            {
                int preMaxScore = GradeConfig.Dic[grade - 1].Scores;
                valueSld.value = (score - preMaxScore) / (gradeConf.Scores - preMaxScore);
            }
            else
            {
                valueSld.value = score / gradeConf.Scores;
            }

            if (number != null)
            {
                number.text = string.Format("{0}/{1}", score, gradeConf.Scores);
            }
        }
    }
}
