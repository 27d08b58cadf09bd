/*
 * Holds inspector-assigned references to one skin entry's labels, stars, snake images, price icon,
 * and buy and choose buttons.
 */
using UnityEngine;
using UnityEngine.UI;
public class SkinTempRef : MonoBehaviour
{
    public Text TimeTxt;
    public Text NameTxt;
    public Image[] Stars;
    public UnityEngine.UI.Button BtnBuy;
    public Image MoneyIcon;
    public Text PriceTxt;
    public UnityEngine.UI.Button BtnChoose;
    public Transform TransChosen;
    public Image[] SnakeImgs;

}
