/*
 * Shows the end-of-level result: a headline and voice picked by achievement, an animated score
 * count and three sticker items. Init reads score, highscore, level and sticker counts from the
 * popup data and draws the stickers already owned. IntroComplete enters STATE_SCORE_COUNT, during
 * which Update steps the shown score every updateInterval. When the count reaches the final score,
 * the state goes idle and ScoreCountFinished reveals newly earned stickers one by one. The buttons
 * report menu, replay or next-level choices.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ValnoNor.Base;
using ValnoNor.Controls;
using ValnoNor.Animation;
using ValnoNor.Data;

using ValnoNor.Utils;

using ValnoNor.Sound;

namespace ValnoNor.Popups
{
	public class SB_GameOverPopup : SB_BasePopup
	{
		public const string STATE_SCORE_COUNT = "stateScoreCount";

		public const string OPTION_MENU = "optionMenu";
		public const string OPTION_REPLAY = "optionReplay";
		public const string OPTION_NEXT_LEVEL = "optionNextLevel";

		private SB_Button _menuBtn;
		private SB_Button _replayBtn;
		private SB_Button _nextLevelBtn;

		private SB_TextField _scoreText;

		private int _score = 0;
		private int _highscore = 0;
		private int _existingStickers = 0;
		private int _newStickers = 0;
		
		protected float _scoreCount = 0;
		protected int _scoreInt = 0;
		private int _currentLevel = 1;
		protected int _scoreDisplaySecs = 1;
		protected float _scoreIncrementAmount = 1.0f;
		
		public SB_GameOverPopup ()
		{
		}
		
		public override void IntroComplete ()
		{
			base.IntroComplete ();
			
			SetState(STATE_SCORE_COUNT);
		}
		
		protected override void Init ()
		{	
			base.Init ();
		
			_menuBtn = transform.Find("panel/menu_btn").gameObject.GetComponent<SB_Button>();
			_replayBtn = transform.Find("panel/replay_btn").gameObject.GetComponent<SB_Button>();
			_nextLevelBtn = transform.Find("panel/next_btn").gameObject.GetComponent<SB_Button>();

			int achievement = 0;			
			if (vo != null && vo.data != null) {
				KeyValueObject kv = (KeyValueObject)vo.data;
				
				if (kv.GetValue("score") != null) {
					_score = (int)kv.GetValue("score");
				}
				
				if (kv.GetValue("highscore") != null) {
					_highscore = (int)kv.GetValue("highscore");
				}

				if (kv.GetValue("currentLevel") != null) {
					_currentLevel = ((int)kv.GetValue("currentLevel") + 1);
				}
				
				if (kv.GetValue("achievement") != null) {
					achievement = (int)kv.GetValue("achievement");
				}
				
				if (kv.GetValue("existingStickers") != null) {
					_existingStickers = (int)kv.GetValue("existingStickers");
				}
				
				if (kv.GetValue("newStickers") != null) {
					_newStickers = (int)kv.GetValue("newStickers");
				}
			}
			
			_scoreText = GameObject.Find("panel/text/score").GetComponent<SB_TextField>();
			_scoreText.text = "0";

			string copy = "Very Good!";
			string voiceName = "VO_VeryGood_7";

			// A zero score gives "Try Again!" with no voice, but an achievement of 1 to 3 below
			// overrides both the copy and the voice.
			if (_score == 0) {
				copy = "Try Again!";
				voiceName = string.Empty;
			}

			if (achievement == 1) {
				copy = "Very Good!";
				voiceName = "VO_VeryGood_7";
			} else if (achievement == 2) {
				copy = "Amazing!";
				voiceName = "VO_Amazing_2";
			} else if (achievement == 3) {
				copy = "Astounding!";
				voiceName = "VO_Astounding_3";
			} else {
				_scoreDisplaySecs = 1;
			}
			
			if(voiceName.Length > 0)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Gruffalo/" + voiceName, 1.0f);
			}

			SetText(copy, "Highscore: " + _highscore.ToString());

			// The score is split into steps over _scoreDisplaySecs: 1 / 0.2 gives 5 steps, so a
			// score of 100 counts up by 20 per tick and finishes in about one second.
			_scoreIncrementAmount = _score / (_scoreDisplaySecs / updateInterval);
			
			timeleft = updateInterval;    

			SetupStickerItem(1, _existingStickers > 0);
			SetupStickerItem(2, _existingStickers > 1);
			SetupStickerItem(3, _existingStickers > 2);
		}
		
		/// <summary>
		/// The sprite name uses the level as stored here, not minus 1, so at level 3 item 1 is
		/// nut3_panel_collect. "ed" is added when the item is collected or when the win animation
		/// and grow sound play.
		/// </summary>
		private void SetupStickerItem(int n, bool hasBeenCollected, bool playWinAnim = false){
			Transform itemTrans = transform.Find("panel/item" + n);
			Animator a = itemTrans.GetComponent<Animator>();
			tk2dSprite s = itemTrans.Find("pic").GetComponent<tk2dSprite>();
	
			string nm = "nut";
		
			if (n == 2) {
				nm = "leaf";
			} else if (n == 3) {
				nm = "tree";
			}
			
			nm = nm + _currentLevel + "_panel_collect";
			
			if (playWinAnim) {
				nm = nm + "ed";
				a.Play("win");
				SB_SoundManager.instance.PlaySound("Audio/SFX/Games/SndGrow", 1.0f);
			}else if (hasBeenCollected){
				nm = nm + "ed";
			}

			s.SetSprite(nm);
		}
		
		protected override void OnBtnHandler(SB_Button btn,  string eventType)
		{
			base.OnBtnHandler(btn, eventType);
			
			if(eventType == SB_Button.MOUSE_UP)
			{
				log("OnBtnHandler:" + btn.name);
				switch (btn.name) {
				case "next_btn":
					LogButtonEvent("next_level");
					OptionChosen(OPTION_NEXT_LEVEL);
					PlayOutro("Outro");
					break;
				case "replay_btn":
					LogButtonEvent("replay_level");
					OptionChosen(OPTION_REPLAY);
					PlayOutro("Outro");
					break;
				case "menu_btn":
					LogButtonEvent("back_to_menu");
					// The menu choice is reported without an outro, unlike next and replay.
					OptionChosen(OPTION_MENU);
					break;
				}
			}
		}
		
		protected override void Update ()
		{
			base.Update ();
			
			switch(_state)
			{
			case STATE_SCORE_COUNT:
				UpdateScoreCount();
				break;
			}
		}
		
		float accum = 0f;
		int frames = 0;		
		float timeleft; 
		private float updateInterval = 0.2f;
		
		protected virtual void UpdateScoreCount(){			
			timeleft -= Time.deltaTime;
			accum += Time.timeScale/Time.deltaTime;
			++frames;
			
			// Each tick adds one step and clamps to the final score. The first tick that finds the
			// count already at the score switches to idle, so the sticker reveal starts only once;
			// a score of 0 goes idle on the first tick.
			if( timeleft <= 0.0)
			{
				if(_scoreCount < _score)
				{
					_scoreCount += _scoreIncrementAmount;
					
					if(_scoreCount > _score)
					{
						_scoreCount = _score;
					}
					
					_scoreInt = (int)_scoreCount;
					_scoreText.text = _scoreInt.ToString();
				}else{
					SetState(STATE_IDLE);
					StartCoroutine(ScoreCountFinished());
				}
				
				timeleft = updateInterval;
				accum = 0.0f;
				frames = 0;
			}
		}

		private IEnumerator ScoreCountFinished ()
		{
			yield return new WaitForSeconds(0.25f);
			// An item animates only when it was not owned before and the new count covers it. With
			// 1 existing and 3 new, items 2 and 3 animate, 0.25 seconds apart.
			SetupStickerItem(1, _existingStickers > 0, 0 >= _existingStickers && _newStickers > 0);
			yield return new WaitForSeconds(0.25f);
			SetupStickerItem(2, _existingStickers > 1, 1 >= _existingStickers && _newStickers > 1);
			yield return new WaitForSeconds(0.25f);
			SetupStickerItem(3, _existingStickers > 2, 2 >= _existingStickers && _newStickers > 2);
		}

		protected override void OnDestroy ()
		{
			_menuBtn = null;
			_replayBtn = null;
			_nextLevelBtn = null;
			
			base.OnDestroy ();
		}
	}
}
