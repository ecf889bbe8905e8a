/*
 * Shows a per-level panel of three collectable stickers over a tree background, set up from the
 * key-value data on the popup's vo. Init reads that data, keeps either the pagination controls or
 * the play button and destroys the other, then calls SetPage. SetPage clamps or wraps the level,
 * reads the sticker count and redraws each item and the background. On a first play the panel
 * opens on page 5 and holds back the voice. Pressing play then reloads the level from the data and
 * shows its page, which plays the voice once.
 */
using UnityEngine;

using ValnoNor.Base;
using ValnoNor.Controls;
using ValnoNor.Animation;
using ValnoNor.Data;
using ValnoNor.Games.Common.VO;

using ValnoNor.User;
using ValnoNor.Sound;

namespace ValnoNor.Popups
{
	public class FactSheetPopup : SB_BasePopup 
	{
		private bool _isFirstTimePlaying = false;

		private string _voiceToPlay = string.Empty;
		private int _currentLevel = 1;
		private bool _usePagination = false;
		private int _stickers = 0;

		public FactSheetPopup ()
		{
		}
		
		protected override void Start ()
		{
			base.Start ();
		}
		
		protected override void Init ()
		{	
			base.Init ();
			if (vo != null && vo.data != null) {
				KeyValueObject kv = (KeyValueObject)vo.data;	
				if (kv.GetValue("voiceToPlay") != null){
					_voiceToPlay = (string)kv.GetValue("voiceToPlay");
				}
				if (kv.GetValue("currentLevel") != null) {
					// The incoming level is shifted up by one, so a data value of 0 opens page 1.
					_currentLevel = ((int)kv.GetValue("currentLevel") + 1);
				}
				if (kv.GetValue("paginated") != null) {
					_usePagination = (bool)kv.GetValue("paginated");
				}
				if (kv.GetValue("isFirstTimePlaying") != null) {
					_isFirstTimePlaying = (bool)kv.GetValue("isFirstTimePlaying");
				}
			}

			GameObject paginationContainer = transform.Find("panel/Pagination").gameObject;
			GameObject playBtn = transform.Find("panel/play_btn").gameObject;

			if (_usePagination) {
				paginationContainer.SetActive(true);
				Destroy(playBtn);
			} else {
				playBtn.SetActive(true);
				Destroy(paginationContainer);
			}
			
			if (_isFirstTimePlaying) {
				SetPage(5);
			} else {
				SetPage(_currentLevel);	
			}
		}
		
		/// <summary>
		/// With pagination the level wraps within 1..4, so 0 becomes 4 and 5 becomes 1. The sticker
		/// count then comes from the profile's gameData at level minus 2, floored at 0, so pages 1
		/// and 2 both read entry 0. Without pagination the level is used as given and _stickers
		/// stays 0.
		/// </summary>
		private void SetPage(int n){
			warn("SetPage " + n);
			_currentLevel = n;

			if (_usePagination) {
				if (_currentLevel < 1) {
					_currentLevel = 4;
				}
				
				if (_currentLevel > 4) {
					_currentLevel = 1;
				}

				int score_index = _currentLevel - 2;
				if (score_index < 0) {
					score_index = 0;
				}

				GameDataVO gd = SB_UserProfileManager.instance.CurrentProfile.gameData[score_index];
				_stickers = gd.skillLevel;
			}
			
			SetupStickerItem(1);
			SetupStickerItem(2);
			SetupStickerItem(3);

			tk2dSprite s = transform.Find("panel/panel_bg").GetComponent<tk2dSprite>();
			s.SetSprite("tree_" + _currentLevel);

			if (_isFirstTimePlaying == false) {
				// The voice plays on the first SetPage after the first-time state ends and is then
				// cleared, so paging does not replay it.
				if (_voiceToPlay.Length > 0) {
					SB_SoundManager.instance.PlayVoice(_voiceToPlay, 1.0f);
					_voiceToPlay = string.Empty;
				}
			}
		}
		
		/// <summary>
		/// Pages 1 and 5 hide the picture. Otherwise item 1, 2 or 3 shows a nut, leaf or tree
		/// sprite numbered level minus 1, with "ed" added once _stickers reaches n; on page 3 with
		/// 2 stickers, item 2 becomes leaf2_panel_collected.
		/// </summary>
		private void SetupStickerItem(int n){
			tk2dSprite s = transform.Find("panel/item" + n + "/pic").GetComponent<tk2dSprite>();
			if (_currentLevel == 1 || _currentLevel == 5) {
				s.gameObject.SetActive(false);
			} else {
				s.gameObject.SetActive(true);
				int num = _currentLevel - 1;
				string nm = "nut";
				
				if (n == 2) {
					nm = "leaf";
				} else if (n == 3) {
					nm = "tree";
				}
				
				nm = nm + num + "_panel_collect";
				
				if (_stickers >= n){
					nm = nm + "ed";
				}
				
				s.SetSprite(nm);
			}
		}
		
		protected override void OnBtnHandler (SB_Button btn, string eventType)
		{
			base.OnBtnHandler (btn, eventType);
			
			if (eventType == SB_Button.MOUSE_UP) {
				switch (btn.name) {
				case "play_btn":
					// Leaving the first-time state here lets SetPage play the held-back voice;
					// later presses close the popup.
					if (_isFirstTimePlaying) {
						_isFirstTimePlaying = false;
						KeyValueObject kv = (KeyValueObject)vo.data;						
						if (kv.GetValue("currentLevel") != null) {
							_currentLevel = ((int)kv.GetValue("currentLevel") + 1);
						}
						SetPage(_currentLevel);
					}else{
						OptionChosen(OPTION_CLOSE);
						PlayOutro("Outro");
					}
					break;
				case "prev_btn":
					SetPage(_currentLevel-1);
					break;
				case "next_btn":
					SetPage(_currentLevel+1);
					break;
				}
			}
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}
	}
}
