/*
 * Runs the title menu. On start it selects profile 1, unlocks the three game buttons in sequence
 * from that profile's play history, and alternates the app-promo button between two games from one
 * scene start to the next. Button presses start a game stage, open a fact sheet or promo popup, or
 * ask for the parents' gating popup. Gated actions pass through two fields: a press records the
 * wanted action in _gatingToLoad, gating success moves it to _gatingPopupAction, and only when the
 * gating popup closes is that action run, either loading the parents area or opening the promo
 * store link.
 */
using System.Collections.Generic;
using UnityEngine;
using ValnoNor.Base;
using ValnoNor.Controls;
using ValnoNor.Data;
using ValnoNor.Popups;
using ValnoNor.Scenes.Title;
using ValnoNor.User;
using ValnoNor.Games.Common.VO;
using ValnoNor.Appstore;
using ValnoNor.Utils;
using ValnoNor.History;
using ValnoNor.Scenes.Intro;

namespace ValnoNor.Scenes
{	
	public class SB_TitleScene : SB_BaseScene
	{

		private const string GAME1URL_ANDROID = "https://play.google.com/store/apps/details?id=com.example.promogame1";
		private const string GAME2URL_ANDROID = "https://play.google.com/store/apps/details?id=com.example.promogame2";

		private const string GAME1URL_AMAZON = "https://www.amazon.co.uk/dp/EXAMPLE0001";
		private const string GAME2URL_AMAZON = "https://www.amazon.co.uk/dp/EXAMPLE0002";

		private bool _introFinished;
		/// <summary>
		/// Number of the button whose padlock animation is playing, or -1 when none; the
		/// animation-completed callback reads it to enable that button.
		/// </summary>
		private int _currentlyUnlocking = -1;
		/// <summary>
		/// Which promo game (1 or 2) the promo button shows; it also picks the store link and the
		/// logged event names.
		/// </summary>
		private int _currentPromoType = 1;
		private int _stickerCount;

		/// <summary>
		/// Gated action asked for by the last press, held until gating succeeds; -1 means none.
		/// _gatingPopupAction holds an action that passed gating and waits for the gating popup to
		/// close.
		/// </summary>
		private int _gatingToLoad = -1;
		private int _gatingPopupAction = -1;

		private const int GATING_ACTION_PARENTS_AREA = 0;
		private const int GATING_ACTION_EXIT_LINK = 1;

		/// <summary>
		/// Store URL set by ShowPromoPopup and opened only after gating succeeds and the gating
		/// popup closes.
		/// </summary>
		private string _exitLink = string.Empty;

		private IntroGruffalo _gruffalo;

		private AppstoreGameDataVO GAME1_IOS = new AppstoreGameDataVO(0, "gruffalo-games", "AFFILIATE_TOKEN_PLACEHOLDER");
		private AppstoreGameDataVO GAME2_IOS = new AppstoreGameDataVO(0, "room-on-the-broom-games", "AFFILIATE_TOKEN_PLACEHOLDER");
		private AppstoreGameDataVO _iosChosenGameData;
		
		public SB_TitleScene ():base() {

		}
		
		// Use this for initialization
		protected override void Start ()
		{
			_gruffalo = transform.Find("Gruffalo").GetComponent<IntroGruffalo>();
			_gruffalo._startState = IntroGruffalo.STATE_IDLE;
			_gruffalo.SetState (IntroGruffalo.STATE_IDLE);
			SB_SceneHistory.instance.Reset();


			base.Start();
			_uiControls.ShowButtons (new List<string>(new string[] { "SB_SoundToggleControls", "ui_parents_area_btn" }));

			// The current profile must be set before SetupButtons and PrepareGame read its
			// gameData.
			SB_UserProfileManager.instance.CurrentProfile = SB_UserProfileManager.instance.GetProfileVO(1);
			SetupButtons();
			SetupPromoButton();
		}

		public override void IntroComplete() {
			_introFinished = true;
			base.IntroComplete();
		}



		private void SetupButtons() {

			
			GameDataVO data1 = SB_UserProfileManager.instance.CurrentProfile.gameData[0];
			GameDataVO data2 = SB_UserProfileManager.instance.CurrentProfile.gameData[1];
			GameDataVO data3 = SB_UserProfileManager.instance.CurrentProfile.gameData[2];

			
			error (data1.ToXML ());
			error (data2.ToXML ());
			error (data3.ToXML ());

			// Button 1 unlocks without animation. Buttons 2 and 3 start locked, and each unlocks
			// only once the game before it has been played, animating the padlock if that game's
			// unlockRequired is set.
			UnlockButton (1, false);
			LockButton (2);
			LockButton (3);


			if (data1.hasBeenPlayed) {
				UnlockButton(2, data2.unlockRequired);
			}
			if (data2.hasBeenPlayed) {
				UnlockButton(3, data3.unlockRequired);
			}

		}

		private void SetupPromoButton() {
			// A missing key reads 0 and gives 1, a stored 1 gives 2, and a stored 2 gives 3, which
			// wraps to 1, so the promo alternates on each scene start.
			int currentPromo = PlayerPrefs.GetInt("CurrentPromo");
			_currentPromoType = currentPromo + 1;
			if(_currentPromoType > 2) {
				_currentPromoType = 1;
			}
			PlayerPrefs.SetInt("CurrentPromo", _currentPromoType);
			
			tk2dSprite btnImg = transform.Find("AppPromoButton/Content/img").GetComponent<tk2dSprite>();
			btnImg.SetSprite("promo/game" + _currentPromoType);
		}

		public override void ButtonsEnabled (bool val)
		{
			
			base.ButtonsEnabled (val);

			// Rebuilding the buttons after the intro picks up new unlocks; the tea button is made
			// active whatever val is.
			if(_introFinished) {
				SetupButtons ();
			}

			transform.Find ("YorkshireTeaButton").GetComponent<SB_Button> ().isActive = true;

		}
		
		private void PrepareGame(int n) {
			// Stages are numbered from 1, so stage n reads gameData[n - 1].
			GameDataVO data = SB_UserProfileManager.instance.CurrentProfile.gameData[n - 1];
			warn ("PrepareGame " + n + ", skillLevel: " + data.skillLevel);
			KeyValueObject vo = new KeyValueObject ();

			vo.SetKeyValue ("stage", n);
			vo.SetKeyValue ("skillLevel", data.skillLevel);
			LoadScene ("MainGame", vo);
				
		}


		
		protected override void OnBtnHandler (SB_Button btn, string eventType)
		{
			
			base.OnBtnHandler (btn, eventType);

			// Base handling runs first, but no menu action is taken while any popup is open, and
			// only MOUSE_UP presses act.
			if(_popupManager.PopupIsShowing) {
				return;
			}



			if(eventType == SB_Button.MOUSE_UP) {
				switch (btn.name) {
					case "Button1": 	PrepareGame(1); break;
					case "Button2": 	PrepareGame(2); break;
					case "Button3": 	PrepareGame(3); break;
					case "YorkshireTeaButton": 	ShowFactPopup(); break;
					case "AppPromoButton": 		_gatingToLoad = GATING_ACTION_EXIT_LINK; ShowPromoPopup(_currentPromoType); break;
					case "ui_parents_area_btn": 	_gatingToLoad = GATING_ACTION_PARENTS_AREA; ShowPopup(SB_PopupVO.TYPE_GATING); break;
				}
			}

		}


		
		protected override void HandleOnPopupEvent (SB_BasePopup popup, string eventType)
		{
			
			base.HandleOnPopupEvent (popup, eventType);
			
			print ("HANDLED ON POPUP EVENT");
			
			switch (eventType) {


				case SB_BasePopup.EVENT_OPTION_PLAY:
					// Play chosen inside a popup is itself routed through the gating popup.
					ShowPopup(SB_PopupVO.TYPE_GATING);
				break;
				
				case SB_BasePopup.EVENT_GATING_SUCCESS:
					print("gating success: " + _gatingToLoad);
					// Only a known action is kept as pending. _gatingToLoad is cleared either way.
					if(_gatingToLoad == GATING_ACTION_PARENTS_AREA || _gatingToLoad == GATING_ACTION_EXIT_LINK) {
						_gatingPopupAction = _gatingToLoad;
					} 
					_gatingToLoad = -1;
				break;
				
				case SB_BasePopup.EVENT_GATING_FAILED:

				break;



				case SB_BasePopup.EVENT_CLOSED:
					if(popup.vo.popupType == SB_PopupVO.TYPE_GATING) {

						error ("CLOSED GATING POPUP!!! _gatingPopupAction: " + _gatingPopupAction);
						// this popup was only gating, so do nothing
						if(_gatingPopupAction < 0) {
							return;
						}

						if(_gatingPopupAction == GATING_ACTION_PARENTS_AREA) {

							LoadScene("ParentsArea");

						} else if(_gatingPopupAction == GATING_ACTION_EXIT_LINK) {

							string eventName = "PopupShown_AppPromo_GruffaloGames_ExitLinkClicked";
							if(_currentPromoType == 2) {
								eventName = "PopupShown_AppPromo_RoomOnTheBroom_ExitLinkClicked";
							}

							LogSceneEvent(eventName);
							// _exitLink was chosen in ShowPromoPopup for the promo game shown.
							Application.OpenURL(_exitLink);

						}

						// Both fields are reset so the next gating popup starts with no pending
						// action.
						_gatingPopupAction = -1;
						_gatingToLoad = -1;
					}
				break;

			}
		}

		public void CheckIfFirstTime() {


		}


		private void ShowFactPopup() {
			if(_popupManager.PopupIsShowing) {
				return;
			}

			LogSceneEvent("PopupShown_FactTree");
			KeyValueObject props = new KeyValueObject ();
			props.SetKeyValue ("currentLevel", 0);
			props.SetKeyValue ("paginated", true);
			SB_PopupVO vo = new SB_PopupVO (SB_PopupVO.TYPE_FACTSHEET, "Prefabs/Factsheet_Popup_Prefab", string.Empty, string.Empty, props);

			ShowPopup (SB_PopupVO.TYPE_FACTSHEET, vo);


		}

		private void ShowPromoPopup(int game) {

			if(_popupManager.PopupIsShowing) {
				return;
			}

			string eventName = "PopupShown_AppPromo_GruffaloGames";
			if(_currentPromoType == 2) {
				eventName = "PopupShown_AppPromo_RoomOnTheBroom";
			}
			LogSceneEvent(eventName);
			
			KeyValueObject props = new KeyValueObject ();
			props.SetKeyValue ("game", game);

			SB_Globals.PROMO_TYPE = game;
			// PLATFORM_ID 1 selects the Google Play links, and any other value selects the Amazon
			// links; game 1 maps to the first URL, and any other number maps to the second.
			if(SB_Globals.PLATFORM_ID == 1) {
				// android
				_exitLink = game == 1 ? GAME1URL_ANDROID : GAME2URL_ANDROID;
			} else {
				// amazon
				_exitLink = game == 1 ? GAME1URL_AMAZON : GAME2URL_AMAZON;
			}
			SB_PopupVO vo = new SB_PopupVO (SB_PopupVO.TYPE_PROMO, "Prefabs/Promo_Popup_Prefab", string.Empty, string.Empty, props);
			
			ShowPopup (SB_PopupVO.TYPE_PROMO, vo);
		}



		/// <summary>
		/// Passing val false enables the button; the default true disables it.
		/// </summary>
		private void LockButton (int n, bool val = true) {
			
			SB_Button btn = transform.Find ("MenuButtons/Button" + n).GetComponent<SB_Button> ();
			btn.isActive = !val;
		}

		private void UnlockButton (int n, bool playUnlockAnim = true) {
			
			// A missing Locked child means the padlock is already gone, so the button is only
			// enabled and its stickers are left alone.
			Transform lockedContainer = transform.Find ("MenuButtons/Button" + n + "/Content/Locked");
			if(lockedContainer == null) {
				LockButton(n, false);
				return;
			}

			// update lock sticker count
			GameDataVO data = SB_UserProfileManager.instance.CurrentProfile.gameData[n - 1];
			// Lights one sticker per skill level reached, up to three. With skillLevel 2, Sticker1
			// and Sticker2 get "ed" appended to the icon name and "_orange" to the background
			// name, and Sticker3 is left as it is.
			for(int i = 1; i < 4; i++) {
				if(data.skillLevel >= i) {
					_stickerCount++;

					Transform sticker = transform.Find("MenuButtons/Button" + n + "/Content/Sticker" + i);
					tk2dSprite icon = sticker.Find("Icon").GetComponent<tk2dSprite>();
					tk2dSprite bg = sticker.Find("Background").GetComponent<tk2dSprite>();
					icon.SetSprite(icon.CurrentSprite.name + "ed");
					bg.SetSprite(bg.CurrentSprite.name + "_orange");
				}
			}

			GameObject container = lockedContainer.gameObject;
			if (playUnlockAnim) {
				_currentlyUnlocking = n;
				tk2dSpriteAnimator anim = container.transform.Find ("padlock").GetComponent<tk2dSpriteAnimator> ();
				// Assignment replaces any handler already on this animator. Without animation, the
				// Locked container is destroyed here and the button's active state is not changed
				// in this call.
				anim.AnimationCompleted = OnUnlockAnimationCompletedDelegate;
				anim.Play ("unlock");
			} else {
				GameObject.Destroy (container);
			}
		}

		void OnUnlockAnimationCompletedDelegate (tk2dSpriteAnimator spriteAnim, tk2dSpriteAnimationClip clip)
		{
			// The stickers were lit when the unlock began, so only the Locked container (the
			// padlock's parent) is destroyed, and the button is enabled.
			GameObject.Destroy (spriteAnim.transform.parent.gameObject);
			LockButton (_currentlyUnlocking, false);
			// Clearing the handler stops this callback running for later clips on the same
			// animator.
			spriteAnim.AnimationCompleted = null;
			_currentlyUnlocking = -1;
		}

		protected override void OnDestroy()
		{
			_gruffalo = null;
			_iosChosenGameData = null;
			base.OnDestroy();
		}

    }
}
