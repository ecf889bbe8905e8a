/*
 * Runs the shared flow of a game scene. In Start it shows the footer buttons, reads the game's id,
 * name, level lock and sticker list from _gameXML, fetches the matching GameDataVO from the
 * current profile, and hooks up a skip button if the scene has one. InitGame resets the session
 * time and adds one play, Update adds frame time to the session, and OnDestroy adds the whole
 * seconds to the total and saves the profile. A difficulty-select view is built from a prefab,
 * wired through AddViewDelegates, and has its buttons disabled while a popup is open. GameOver
 * raises the stored skill level when a locked game's current level is beaten, and the next
 * difficulty select receives that as a one-time unlock flag. When _isGameEndScreen is true, time
 * tracking, play counting and saving are all skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using ValnoNor.Base;
using ValnoNor.Controls;
using ValnoNor.Popups;
using ValnoNor.Sound;
using ValnoNor.History;
using ValnoNor.User;
using ValnoNor.Games.Common.VO;


namespace ValnoNor.Scenes
{
    public class SB_GameScene : SB_BaseScene
    {
        /// <summary>
        /// State name passed to SetState when GameOver runs.
        /// </summary>
        public const string STATE_GAME_OVER = "stateGameOver";

        /// <summary>
        /// Footer buttons shown in Start; OnBtnHandler has a case for each of them.
        /// </summary>
        protected List<string> _uiButtons = new List<string>(new string[] { "ui_menu_btn", "ui_pause_btn" });

        /// <summary>
        /// Set when the pause button opens the paused popup. While it is true, closing the gating
        /// or help popup reopens the paused popup, and closing the paused popup clears it.
        /// </summary>
        protected bool _userPausedGame;
        protected string _gameName = string.Empty;

        /// <summary>
        /// Zero-based level picked in the difficulty select (level1_btn gives 0, level10_btn gives
        /// 9); GameOver compares it plus one with the stored skill level.
        /// </summary>
        protected int _skillLevel;
        protected int _gameScore;

        protected SB_PopupVO _gameHelpPopupVO;

        protected GameObject _difficultySelect;
        protected Games.Common.DifficultySelect _difficultySelectScript;
        protected GameObject _skipButtonGameObject;

        /// <summary>
        /// Game node whose id, name, levelslocked and stickers attributes ParseGameXML reads; it
        /// must be set by the time Start calls ParseGameXML, or that method throws.
        /// </summary>
        protected XmlNode _gameXML;
        protected int _gameId;
        protected bool _levelslocked;
        protected int[] _stickerIDs;
        /// <summary>
        /// Profile entry for _gameId, looked up in Start; InitGame, Update, GameOver and
        /// ShowDifficultySelect write straight into it.
        /// </summary>
        protected GameDataVO _gameDataVO;
        /// <summary>
        /// Seconds since InitGame as a float; only whole seconds are copied into the game data.
        /// </summary>
        protected float _gameTimePlayed;

        /// <summary>
        /// True on an end screen, where InitGame, Update and UpdateGameDataVO leave the game data
        /// untouched.
        /// </summary>
        protected bool _isGameEndScreen = false;


        // METHODS
        // --------


        protected override void Start()
        {
            base.Start();

            _uiControls.ShowButtons(_uiButtons);

            // Must run before GetGameDataVO, whose default lookup uses the _gameId parsed here.
            ParseGameXML();

            _gameDataVO = GetGameDataVO();

            // Skip button exists in intros, but we want to be able to display it in different scenes too, so we leave it in the scene
            _skipButtonGameObject = GameObject.Find("btn_skip");
            // The skip button is optional. When it is found, it is made active and added to the
            // buttons list; OnBtnHandler's btn_skip case ends the intro, and IntroComplete then
            // hides the button.
            if (_skipButtonGameObject != null)
            {
                SB_Button _skipButton = _skipButtonGameObject.GetComponent<SB_Button>();
                warn("btn_skip found");
                _skipButton.isActive = true;
                buttons.Add(_skipButton);
            }
            else
            {
                warn("btn_skip not found in this scene!");
            }

            warn("_isGameEndScreen: " + _isGameEndScreen);
        }


        protected void ParseGameXML()
        {
            if (_gameXML == null)
                throw new System.NullReferenceException("SB_GameScene.ParseGameXML() :: Error - game xml is null!");
            // Each attribute is required. A missing one makes GetNamedItem return null and the
            // .Value access throw, and text that is not a number or a boolean makes Parse throw.
            _gameId = int.Parse(_gameXML.Attributes.GetNamedItem("id").Value);
            _gameName = _gameXML.Attributes.GetNamedItem("name").Value;
            _levelslocked = bool.Parse(_gameXML.Attributes.GetNamedItem("levelslocked").Value);
            string str = _gameXML.Attributes.GetNamedItem("stickers").Value;
            // Stickers are a comma-separated list; for example "3,7,12" gives {3, 7, 12}. An empty
            // attribute still splits into one empty part, so the array gets length 1, its single
            // entry stays 0, and the loop is skipped.
            string[] sd = str.Split(',');
            _stickerIDs = new int[sd.Length];
            if (str.Length > 0)
            {
                int j = 0;
                foreach (string n in sd)
                {
                    _stickerIDs[j] = int.Parse(n);
                    warn("STICKER " + _stickerIDs[j]);
                    ++j;
                }
            }
            warn("----------------------");
            warn("_gameId: " + _gameId);
            warn("_gameName: " + _gameName);
            warn("_levelslocked: " + _levelslocked);
            warn("_stickerIDs: " + str);
            warn("----------------------");
        }

        /// <summary>
        /// Searches the current profile's gameData in order for the id, using this game's _gameId
        /// when called with -1, and returns the first match or null when no entry has that id.
        /// </summary>
        protected GameDataVO GetGameDataVO(int gameId = -1)
        {
            if (gameId == -1)
                gameId = _gameId;

            SB_ProfileVO pvo = SB_UserProfileManager.instance.CurrentProfile;
            foreach (GameDataVO gvo in pvo.gameData)
            {
                if (gvo.id == gameId)
                    return gvo;
            }
            return null;
        }


        /// <summary>
        /// Starts a fresh session by clearing the elapsed time and the session seconds and counting
        /// one more play, unless this is an end screen. Needs _gameDataVO to be non-null.
        /// </summary>
        protected virtual void InitGame()
        {
            warn("InitGame");
            if (!_isGameEndScreen)
            {
                _gameTimePlayed = 0;
                _gameDataVO.sessionSecsPlayed = 0;
                _gameDataVO.numberOfPlays += 1;
            }
        }


        /// <summary>
        /// Instantiates the difficulty prefab, subscribes to its button and state events and plays
        /// the given clip. For locked games, LockButtons receives the stored skill level and the
        /// unlockRequired flag, and the flag is then cleared, so an unlock set by GameOver is
        /// passed on only once.
        /// </summary>
        protected virtual void ShowDifficultySelect(string resourceName, string animationClipName)
        {
            _difficultySelect = CreatePrefabGameObject(resourceName);
            _difficultySelectScript = _difficultySelect.GetComponent<Games.Common.DifficultySelect>();
            AddViewDelegates(_difficultySelectScript);
            if (_levelslocked)
            {
                _difficultySelectScript.LockButtons(_gameDataVO.skillLevel, _gameDataVO.unlockRequired);
                _gameDataVO.unlockRequired = false;
            }

            _animationController.PlayAnimation(animationClipName);
        }


        /// <summary>
        /// Adds the whole seconds played to totalSecsPlayed, writes _gameDataVO back into the
        /// profile at the index of the matching id and saves the profile; for example, 12.7 seconds
        /// adds 12. Nothing is saved on an end screen or when no entry matches.
        /// </summary>
        protected virtual void UpdateGameDataVO()
        {
            if (_isGameEndScreen)
            {
                return;
            }
            SB_ProfileVO pvo = SB_UserProfileManager.instance.CurrentProfile;
            int i = 0;
            foreach (GameDataVO gvo in pvo.gameData)
            {
                if (gvo.id == _gameId)
                {
                    _gameDataVO.totalSecsPlayed += (int)_gameTimePlayed;
                    warn("UPDATING GAME DATA VO " + _gameDataVO);
                    pvo.gameData[i] = _gameDataVO;
                    SB_UserProfileManager.instance.SaveProfileData(pvo);
                    break;
                }
                ++i;
            }
        }


        /// <summary>
        /// Opening any popup disables the difficulty buttons so they can't be pressed behind it.
        /// </summary>
        public override void ShowPopup(int popupType, SB_PopupVO popupVO = null)
        {
            base.ShowPopup(popupType, popupVO);

            if (_difficultySelectScript != null)
                _difficultySelectScript.ButtonsEnabled(false);
        }


        protected override void PopupClosed()
        {
            base.PopupClosed();

            // Re-enables them only when no popup is left showing after the base close handling,
            // because closing one popup can lead to another one opening, as with the paused popup.
            if (_popupManager.PopupIsShowing == false &&
                _difficultySelectScript != null)
                _difficultySelectScript.ButtonsEnabled(true);
        }


        /// <summary>
        /// Acts on button release only; names with no case fall through and do nothing.
        /// </summary>
        protected override void OnBtnHandler(Controls.SB_Button btn, string eventType)
        {
            if (eventType == SB_Button.MOUSE_UP)
            {
                warn("btn.name: " + btn.name);
                switch (btn.name)
                {
                    // footer
                    case "ui_menu_btn":
                        LogButtonEvent("menu");
                        ShowPopup(SB_Globals.POPUP_MENU);
                        break;

                    case "ui_pause_btn":
                        LogButtonEvent("pause");
                        _userPausedGame = true;
                        ShowPopup(SB_Globals.POPUP_GAME_PAUSED);
                        break;

                    case "ui_parents_area_btn":
                        LogButtonEvent("parents");
                        ShowPopup(SB_Globals.POPUP_GATING);
                        break;


                    // help
                    case "btn_skip":
                        LogButtonEvent("skipintro");
                        IntroComplete();
                        break;

                    case "btn_back":
                        LogButtonEvent("backpress");
                        ReturnToMenu();
                        break;

                    case "btn_next":
                        LogButtonEvent("backpress");
                        MoveToNextGame();
                        break;
                }
            }
        }


        public override void IntroComplete()
        {
            base.IntroComplete();
            if (_skipButtonGameObject != null)
            {
                _skipButtonGameObject.SetActive(false);
            }
        }


        protected virtual void ReturnToMenu()
        {
            LoadScene("Title");
        }


        protected virtual void MoveToNextGame()
        {
            LoadScene(GetNextGame());
        }
        private string GetNextGame()
        {
            int startIndex = 0;
            // The game part of the scene name is the text before "Game"; when the name has no
            // "Game", every character except the last one is used.
            int gameIndex = Application.loadedLevelName.IndexOf("Game");
            if (gameIndex < 0)
                gameIndex = Application.loadedLevelName.Length - 1;
            // The last entry is never tested, which keeps GAME_ORDER[i + 1] in range.
            int len = SB_Globals.GAME_ORDER.Length - 1;
            // Returns the entry after the first one that contains that part. For example, for a
            // scene named "PuzzleGame" the part is "Puzzle", and if GAME_ORDER[1] contains it the
            // result is GAME_ORDER[2]. With no match, including when only the last entry would
            // match, the current scene name is returned.
            for (int i = 0; i < len; ++i)
            {
                string gameNameSubStr = Application.loadedLevelName.Substring(startIndex, gameIndex);
                log("SB_Globals.GAME_ORDER[" + i + "]: " + SB_Globals.GAME_ORDER[i] + ", Application.loadedLevelName: " + Application.loadedLevelName + ", gameNameSubStr: " + gameNameSubStr);
                if (SB_Globals.GAME_ORDER[i].IndexOf(gameNameSubStr) > -1)
                {
                    return SB_Globals.GAME_ORDER[i + 1];
                }
            }
            return Application.loadedLevelName;
        }


        /// <summary>
        /// Maps level1_btn through level10_btn from the difficulty view to the zero-based
        /// _skillLevel. The skill-level log runs on every release, even from another view or an
        /// unmatched button, and in that case reports the previous value.
        /// </summary>
        protected virtual void OnViewButton(SB_BaseView view, SB_Button btn, string eventType)
        {
            if (eventType == SB_Button.MOUSE_UP)
            {
                if (view == _difficultySelectScript)
                {
                    switch (btn.name)
                    {
                        case "level1_btn":
                            _skillLevel = 0;
                            break;

                        case "level2_btn":
                            _skillLevel = 1;
                            break;

                        case "level3_btn":
                            _skillLevel = 2;
                            break;

                        case "level4_btn":
                            _skillLevel = 3;
                            break;

                        case "level5_btn":
                            _skillLevel = 4;
                            break;

                        case "level6_btn":
                            _skillLevel = 5;
                            break;

                        case "level7_btn":
                            _skillLevel = 6;
                            break;

                        case "level8_btn":
                            _skillLevel = 7;
                            break;

                        case "level9_btn":
                            _skillLevel = 8;
                            break;

                        case "level10_btn":
                            _skillLevel = 9;
                            break;
                    }
                }
                LogButtonEvent("skilllevel_" + _skillLevel);
            }
        }


        /// <summary>
        /// When a view finishes its outro, it is unsubscribed and its GameObject destroyed;
        /// unsubscribing also clears the difficulty references when that view is the difficulty
        /// select.
        /// </summary>
        protected virtual void OnViewStateChanged(SB_BaseView view, string state)
        {
            switch (state)
            {
                case SB_BaseView.STATE_OUTRO_COMPLETE:
                    RemoveViewDelegates(view);
                    Destroy(view.gameObject);
                    break;
            }
        }


        /// <summary>
        /// Null views are ignored. Each call adds another subscription, so a view is added once and
        /// later removed with RemoveViewDelegates.
        /// </summary>
        protected void AddViewDelegates(SB_BaseView view)
        {
            if (view != null)
            {
                view.OnButton += OnViewButton;
                view.OnStateChanged += OnViewStateChanged;
            }
        }


        protected void RemoveViewDelegates(SB_BaseView view)
        {
            if (view != null)
            {
                view.OnButton -= OnViewButton;
                view.OnStateChanged -= OnViewStateChanged;

                if (_difficultySelectScript != null && view == _difficultySelectScript)
                    OnDifficultyViewDestroyed();
            }
        }


        /// <summary>
        /// Only drops the references; the GameObject itself is destroyed by the caller, as
        /// OnViewStateChanged does.
        /// </summary>
        protected virtual void OnDifficultyViewDestroyed()
        {
            _difficultySelect = null;
            _difficultySelectScript = null;
        }


        /// <summary>
        /// Runs after the base handling and reads the popup type from the manager at that point. OK
        /// on the menu popup and the game-over menu option both load Title. Gating success plays
        /// the current popup's outro and loads ParentsArea. The paused popup's options open the
        /// gating popup or the help popup.
        /// </summary>
        protected override void HandleOnPopupEvent(SB_BasePopup popup, string eventType)
        {
            base.HandleOnPopupEvent(popup, eventType);

            log("GAME - OnPopupHandler - eventType: " + eventType);
            int popupType = _popupManager.CurrentPopupType;

            switch (eventType)
            {
                case SB_BasePopup.OPTION_OK:
                    if (popupType == SB_Globals.POPUP_MENU)
                        LoadScene("Title");
                    break;

                case SB_BasePopup.OPTION_CLOSE:
                    // Closing gating or help while the user has paused the game brings the paused
                    // popup back and keeps the flag set; closing the paused popup itself ends the
                    // user pause.
                    if (popupType == SB_Globals.POPUP_GATING || popupType == SB_Globals.POPUP_HELP)
                    {
                        if (_userPausedGame)
                            ShowPopup(SB_Globals.POPUP_GAME_PAUSED);
                    }
                    else if (popupType == SB_Globals.POPUP_GAME_PAUSED)
                    {
                        _userPausedGame = false;
                    }
                    log("A popup was closed.. _userPausedGame: " + _userPausedGame);
                    break;

                case Popups.SB_GamePausedPopup.OPTION_PARENTS_AREA:
                    ShowPopup(SB_Globals.POPUP_GATING);
                    break;

                case Popups.SB_GamePausedPopup.OPTION_HOW_TO_PLAY:
                    ShowPopup(SB_Globals.POPUP_HELP, _gameHelpPopupVO);
                    break;

                case SB_GameOverPopup.OPTION_MENU:
                    LoadScene("Title");
                    break;

                case Popups.SB_GatingPopup.GATING_SUCCESS:
                    _popupManager.CurrentPopupScript.PlayOutro();
                    LoadScene("ParentsArea");
                    break;
            }
        }


        protected virtual GameObject CreatePrefabGameObject(string prefabName)
        {
            GameObject go = (GameObject)Resources.Load(prefabName, typeof(GameObject));
            GameObject instance = (GameObject)Instantiate(go);

            return instance;
        }


        // temp implementation - prompting override in child games
        protected virtual SB_PopupVO GameHelpPopupVO
        {
            get
            {
                // Returns the field as it is; nothing in this class assigns it, so here it stays
                // null unless a subclass sets it.
                return _gameHelpPopupVO;
            }
        }


        /// <summary>
        /// Adds frame time while playing and copies it into sessionSecsPlayed in whole seconds; for
        /// example, 3.9 seconds gives 3.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if (!_isGameEndScreen)
            {
                _gameTimePlayed += Time.deltaTime;
                _gameDataVO.sessionSecsPlayed = (int)_gameTimePlayed;
            }
        }


        /// <summary>
        /// Sets the game-over state. For locked games, it unlocks the next level when the level
        /// just played is at or above the stored one. For example, a stored skillLevel of 2 and a
        /// _skillLevel of 2 give 3 &gt; 2, so skillLevel becomes 3 and unlockRequired is set for
        /// the next difficulty select. Replaying an easier level, with _skillLevel 0, changes
        /// nothing.
        /// </summary>
        protected virtual void GameOver()
        {
            log("GAME OVER!!!!!!!");
            SetState(STATE_GAME_OVER);
            log("_levelslocked: " + _levelslocked + ", _gameDataVO.skillLevel: " + _gameDataVO.skillLevel + ", _skillLevel: " + _skillLevel);
            if (_levelslocked && _skillLevel + 1 > _gameDataVO.skillLevel)
            {
                warn("*** User has unlocked a new level!");
                _gameDataVO.unlockRequired = true;
                _gameDataVO.skillLevel = _skillLevel + 1;
            }
        }


        protected override void OnDestroy()
        {
            // Saves the play time to the profile first, then releases the references; the
            // difficulty GameObject is destroyed here if it is still alive.
            UpdateGameDataVO();

            _gameHelpPopupVO = null;
            _difficultySelectScript = null;

            if (_difficultySelect != null)
            {
                Destroy(_difficultySelect);
                _difficultySelect = null;
            }

            _uiButtons = null;
            _gameXML = null;

            base.OnDestroy();
        }
    }
}
