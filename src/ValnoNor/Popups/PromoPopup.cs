/*
 * Shows a promotion for one of two games and reports a play choice. Start reads the "game" value
 * from the popup data: 1 keeps the game1 panel, any other value keeps game2, and the unused panel
 * is destroyed.
 */
using UnityEngine;

using ValnoNor.Base;
using ValnoNor.Controls;
using ValnoNor.Animation;
using ValnoNor.Data;
using ValnoNor.Utils;

using ValnoNor.User;

namespace ValnoNor.Popups
{
	public class PromoPopup : SB_BasePopup 
	{
		public const string OPTION_PLAY = "optionPlay";
		
		private int _promoType = 1;
		
		public PromoPopup ()
		{
		}
		
		protected override void Start ()
		{
			base.Start ();
			
			if (vo != null && vo.data != null) {
				KeyValueObject kv = (KeyValueObject)vo.data;
				if (kv.GetValue("game") != null) {
					_promoType = ((int)kv.GetValue("game"));
				}
			}
			
			GameObject panel1 = transform.Find("panel/game1").gameObject;
			GameObject panel2 = transform.Find("panel/game2").gameObject;
			
			if (_promoType == 1) {
				Destroy(panel2);
			} else {
				Destroy(panel1);
			}
		}
		
		protected override void Init ()
		{
			base.Init ();
		}
		
		protected override void OnBtnHandler (SB_Button btn, string eventType)
		{
			base.OnBtnHandler (btn, eventType);
			
			// Both play buttons act on press rather than release and report the same OPTION_PLAY
			// before the outro.
			if (eventType == SB_Button.MOUSE_DOWN) {
				switch (btn.name) {
				case "play_btn1":
					OptionChosen (OPTION_PLAY);
					PlayOutro("Outro");
					break;
				case "play_btn2":
					OptionChosen (OPTION_PLAY);
					PlayOutro("Outro");
					break;
				}
			}
		}
	}
}
