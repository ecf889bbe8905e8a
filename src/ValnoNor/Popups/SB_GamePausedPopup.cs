/*
 * Pause menu whose buttons report a choice through OptionChosen. Init caches the music icon and
 * the five buttons and sets each button's label from the config XML by id. The music button flips
 * the sound manager's mute flag and redraws its icon while the popup stays open. Parents area, how
 * to play and continue also play the outro, while menu only reports its choice.
 */
using UnityEngine;

using ValnoNor.Base;
using ValnoNor.Controls;
using ValnoNor.Animation;

using ValnoNor.Sound;
using ValnoNor.Utils;

namespace ValnoNor.Popups
{
	public class SB_GamePausedPopup : SB_BasePopup 
	{
		public const string OPTION_MUSIC = "optionMusic";	
		public const string OPTION_PARENTS_AREA = "optionParentsArea";	
		public const string OPTION_HOW_TO_PLAY = "optionHowToPlay";
		public const string OPTION_MENU = "optionMenu";
		
		private tk2dSprite _musicBtnSprite;
		private SB_Button _musicBtn;
		private SB_Button _grownUpsBtn;
		private SB_Button _helpBtn;
		private SB_Button _menuBtn;
		private SB_Button _continueBtn;
		
		public SB_GamePausedPopup ()
		{
		}
		
		
		protected override void Init ()
		{
			base.Init ();

			_musicBtnSprite = transform.Find("panel/music_btn/Sprite").GetComponent<tk2dSprite>();
			// UpdateMusicButton needs only the sprite cached just above, so it can run before the
			// buttons are found.
			UpdateMusicButton();
			_musicBtn = transform.Find("panel/music_btn").gameObject.GetComponent<SB_Button>();
			_grownUpsBtn = transform.Find("panel/parentsarea_btn").gameObject.GetComponent<SB_Button>();
			_helpBtn = transform.Find("panel/howtoplay_btn").gameObject.GetComponent<SB_Button>();
			_menuBtn = transform.Find("panel/menu_btn").gameObject.GetComponent<SB_Button>();
			_continueBtn = transform.Find("panel/continue_btn").gameObject.GetComponent<SB_Button>();

			_musicBtn.label = SB_Utils.GetNodeValueFromConfigXML("config/buttons/button", "music", "id");
			_grownUpsBtn.label = SB_Utils.GetNodeValueFromConfigXML("config/buttons/button", "grownups", "id");
			_helpBtn.label = SB_Utils.GetNodeValueFromConfigXML("config/buttons/button", "help", "id");
			_menuBtn.label = SB_Utils.GetNodeValueFromConfigXML("config/buttons/button", "menu", "id");
			_continueBtn.label = SB_Utils.GetNodeValueFromConfigXML("config/buttons/button", "continue", "id");
		}
		
		/// <summary>
		/// The icon follows the sound manager's muted flag: ui_musicon while sound plays,
		/// ui_musicoff when muted.
		/// </summary>
		private void UpdateMusicButton ()
		{
			print("UpdateMusicButton SB_SoundManager.instance.muted: " + SB_SoundManager.instance.muted);
			if (!SB_SoundManager.instance.muted) {
				_musicBtnSprite.SetSprite("ui_musicon");
			} else {
				_musicBtnSprite.SetSprite("ui_musicoff");
			}
		}
		
		protected override void OnBtnHandler (SB_Button btn, string eventType)
		{
			base.OnBtnHandler (btn, eventType);
			
			if (eventType == SB_Button.MOUSE_UP) {
				log("OnBtnHandler:" + btn.name);
				switch (btn.name) {
					// Mute is toggled before the icon is redrawn, so the icon shows the new state.
					case "music_btn":
							SB_SoundManager.instance.muted = !SB_SoundManager.instance.muted;
							UpdateMusicButton();
							OptionChosen (OPTION_MUSIC);
						break;
					case "parentsarea_btn":
							LogButtonEvent("parents");
							OptionChosen (OPTION_PARENTS_AREA);
							PlayOutro("Outro");
						break;	
					case "howtoplay_btn":
							LogButtonEvent("howtoplay");
							OptionChosen (OPTION_HOW_TO_PLAY);
							PlayOutro("Outro");
						break;
					case "menu_btn":
							LogButtonEvent("menu");
							OptionChosen (OPTION_MENU);
						break;
					// Continue closes with the base OPTION_CLOSE rather than an option of its own.
					case "continue_btn":
							OptionChosen(OPTION_CLOSE);
							PlayOutro("Outro");
						break;
				}
			}
		}
		
		protected override void OnDestroy ()
		{
			_musicBtn = null;
			_grownUpsBtn = null;
			_helpBtn = null;
			_menuBtn = null;
			_continueBtn = null;
			base.OnDestroy ();
			
			warn("REMOVED POPUP");
		}
	}
}
