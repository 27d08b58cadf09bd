/*
 * Shows a scrollable notice. The text set through Notice is copied into the label by Refresh, and
 * the panel scales in and out around the base activation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
	//公告
	public class UINotice : BaseUI
	{
		// 确认按钮
		private Button _btnOK;
		//公告内容
		private Text _textContent;
		private ScrollRect _scrollRect;
		private string _notice = string.Empty;

		public UINotice()
			: base("Notice")
		{
		}

		/// <summary>
		/// Setting this does not update the label; Refresh must run afterwards.
		/// </summary>
		public string Notice
		{
			get { return _notice; }
			set { _notice = value; }
		}

		//初始化UI控件
		protected override void InitCompoments()
		{
			_btnOK = _obj.transform.FindChild("BtnOK").GetComponent<Button>();
			_textContent = _obj.transform.FindChild("ScrollView/Viewport/Content").GetComponent<Text>();
			_scrollRect = _obj.transform.FindChild("ScrollView").GetComponent<ScrollRect>();

			_btnOK.onClick.AddListener(() =>
				{
					// Closes through App.UI so the name also leaves the manager's active set.
					App.UI.DeActive(Name);
				});
		}

		public override void Active()
		{
			base.Active();
			if (Obj)
			{
				// After the scale-in ends, the scroll view jumps to the top, since a vertical
				// normalized position of 1 is the top.
				GameTools.TweenScale(Obj, true, (g) =>
					{
						this._scrollRect.verticalNormalizedPosition = 1f;
					});
			}
		}

		public override void DeActive()
		{
			if (Obj)
			{
				GameTools.TweenScale(Obj, false, (go) => base.DeActive());
			}
			else
			{
				base.DeActive();
			}
		}

		public override void Refresh()
		{
			base.Refresh();
			_textContent.text = Notice;
		}
	}
}
