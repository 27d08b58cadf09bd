/*
 * Displays the player's Money and Coin totals: InitCompoments finds the labels and add buttons,
 * and Refresh copies the current values from App.Game.Player.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class UIMoneyBar : BaseUI
    {
        private Button _btnAddMoney;        //钻石增加按钮
        private Button _btnAddCoin;         //金币增加按钮
        private Text _txtMoney;
        private Text _txtCoin;
        public UIMoneyBar()
            : base("MoneyBar")
        {
        }

		protected override  void InitCompoments()
		{
            _btnAddMoney = _obj.transform.FindChild("Diamond/BtnAdd").GetComponent<Button>();
			_btnAddCoin = _obj.transform.FindChild("Coin/BtnAdd").GetComponent<Button>();
            // Player Money is shown under the Diamond node, Coin under the Coin node.
            _txtMoney = _obj.transform.FindChild("Diamond/Text").GetComponent<Text>();
            _txtCoin = _obj.transform.FindChild("Coin/Text").GetComponent<Text>();
		}

        public override void Refresh()
        {
            base.Refresh();
            // Skipped before the view loads, when the labels are still null.
            if (Obj)
            {
                _txtMoney.text = App.Game.Player.Money.ToString();
                _txtCoin.text = App.Game.Player.Coin.ToString();
            }
        }
    }
}
