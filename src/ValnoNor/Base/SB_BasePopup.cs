/*
 * Start turns the buttons off and runs Init before the Intro plays. A release on close_btn first
 * emits OPTION_CLOSE and then starts the Outro, and the end of the Outro emits EVENT_CLOSED. A
 * listener such as SB_BaseScene.PopupEvent therefore sees the close option before the closed
 * event.
 */
using UnityEngine;
using ValnoNor.Controls;
using ValnoNor.Popups;
using ValnoNor.Utils;

namespace ValnoNor.Base
{
	/// <summary>
	/// A popup: Init once its VO is set, then the Intro; the options chosen go out as popup events, and the end
	/// of its Outro closes it.
	/// </summary>
	public class SB_BasePopup : SB_BaseView
	{
		/// <summary>
		/// These constants take their values from the popup classes, so listeners can compare
		/// against SB_BasePopup alone.
		/// </summary>
		public const string EVENT_OPTION_PLAY = PromoPopup.OPTION_PLAY;
		public const string EVENT_GATING_SUCCESS = SB_GatingPopup.GATING_SUCCESS;
		public const string EVENT_GATING_FAILED = SB_GatingPopup.GATING_FAILED;
		public const string EVENT_CLOSED = "popupClosed";

		public const string OPTION_OK = "optionOk";
		public const string OPTION_CLOSE = "optionClose";

		public delegate void PopupEventDelegate(SB_BasePopup popup, string eventType);
		public event PopupEventDelegate OnPopupEvent;

		public SB_PopupVO vo;

		protected override void Start()
		{
			base.Start();
			ButtonsEnabled(false);
			Init();
			_animationController.PlayAnimation("Intro");
		}

		protected void OptionChosen(string option)
		{
			// With no subscribers, the event is dropped.
			if (OnPopupEvent != null)
			{
				OnPopupEvent(this, option);
			}
		}

		public override void OutroComplete()
		{
			base.OutroComplete();
			OptionChosen(EVENT_CLOSED);
		}

		public void SetText(string title, string body)
		{
			SetField("panel/text/title", title);
			SetField("panel/text/body", body);
		}

		private void SetField(string path, string value)
		{
			Transform field = transform.Find(path);
			// A missing path is skipped, so SetText works on popups that lack a title or body.
			if (field != null)
			{
				field.GetComponent<SB_TextField>().text = value;
			}
		}

		protected override void OnBtnHandler(SB_Button btn, string eventType)
		{
			base.OnBtnHandler(btn, eventType);

			// Only the mouse-up event of a button named close_btn closes the popup; other buttons
			// are left to subclasses.
			if (eventType == SB_Button.MOUSE_UP && btn.name == "close_btn")
			{
				OptionChosen(OPTION_CLOSE);
				PlayOutro();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Clears all subscribers when the popup is destroyed.
			OnPopupEvent = null;
		}
	}
}
