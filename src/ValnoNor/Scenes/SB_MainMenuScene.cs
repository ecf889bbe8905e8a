/*
 * Runs the activity menu. Init gathers six groups of decorations, namely the numbered animal,
 * char, block, bird and mat children of BoxItems plus the single mat object, and queues the menu
 * voice lines. After the intro, the group for the first unplayed game wiggles, and a repeating
 * timer moves the wiggle to the next group every two seconds, wrapping round. Taps are tested
 * against the children of HitAreas, whose order matches GAME_ORDER, and load that game. An idle
 * counter plays a prompt after 15 seconds without input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ValnoNor.Base;
using ValnoNor.Controls;
using ValnoNor.Sound;
using ValnoNor.History;
using ValnoNor.Games.Common.UI;
using ValnoNor.Games.Common.VO;
using ValnoNor.User;


namespace ValnoNor.Scenes
{
    public class SB_MainMenuScene : SB_BaseScene
    {
        /// <summary>
        /// Seconds between group changes.
        /// </summary>
        private const float TIMER_DURATION = 2.0f;

        /// <summary>
        /// Seconds left before the idle prompt; reset to _idleMax on any button event or tap.
        /// </summary>
        private float _idleCounter = 15.0f;
        private float _idleMax = 15.0f;
        /// <summary>
        /// Each entry is an ArrayList of GameObjects; group indices line up with positions in
        /// GAME_ORDER_IDS, as HighlightFirstUnplayedGame relies on.
        /// </summary>
        private ArrayList _menuItemGroups = new ArrayList();
        private ArrayList _currentMenuItemGroup;
        /// <summary>
        /// Stays -1 until a group is animated; HighlightFirstUnplayedGame leaves it there when
        /// every game has been played.
        /// </summary>
        private int _currentAnimatingMenuItemsIndex = -1;
        private SB_Timer _menuItemTimer;

        
        protected override void Start()
        {
            warn("MENU START");
            _idleCounter = _idleMax;
            base.Start();
            _uiControls.ShowButtons(new List<string>(new string[] { "ui_back_btn", "SB_SoundToggleControls", "ui_parents_area_btn" }));
        }

        /// <summary>
        /// Collects the children name1, name2 and so on under BoxItems until a number is missing,
        /// so a gap ends the group; a name with no matching children still adds an empty group.
        /// </summary>
        private void FindBoxItems(string name)
        {
            GameObject itemsGameObject = transform.Find("BoxItems").gameObject;
            int i = 1;
            ArrayList groupItems = new ArrayList();
            while (itemsGameObject.transform.FindChild(name + i) != null)
            {
                groupItems.Add(itemsGameObject.transform.FindChild(name + i).gameObject);
                i++;
            }
            _menuItemGroups.Add(groupItems);
            warn("Number of '" + name + "' found: " + groupItems.Count + ", _menuItemGroups: " + _menuItemGroups.Count);
        }


        protected override void Init()
        {
            FindBoxItems("animal");
            FindBoxItems("char");
            FindBoxItems("block");
            FindBoxItems("bird");
            FindBoxItems("mat");

            ArrayList _mat = new ArrayList();
            _mat.Add(transform.Find("mat").gameObject);
            _menuItemGroups.Add(_mat);
            warn("_menuItemGroups: " + _menuItemGroups.Count);

            _menuItemTimer = transform.Find("menuItemTimer").GetComponent<SB_Timer>();
            _menuItemTimer.OnClockFinished += HandleOnMenuItemTimerFinished;

            // The intro line is queued only when the previous scene was profile selection; the
            // select-activity line is always queued after it.
            if (SB_SceneHistory.instance.GetPreviousItem(false) == SB_SceneHistory.PROFILE_SELECTION)
            {
                SB_SoundManager.instance.PlayVoiceQueued(SB_Globals.VO_PATH + SB_Audio.VO_ZALVITIX + "vo_menu_intro");
            }
            SB_SoundManager.instance.PlayVoiceQueued(SB_Globals.VO_PATH + SB_Audio.VO_ZALVITIX + "vo_menu_selectactivity");
        }


        private void StartMenuItemTimer()
        {
            _menuItemTimer.StartTimer(TIMER_DURATION);
        }


        /// <summary>
        /// Each tick moves to the next group and restarts the timer, so the cycle keeps running
        /// while the scene exists.
        /// </summary>
        private void HandleOnMenuItemTimerFinished(SB_BaseView view, string state)
        {
            AnimateMenuItems(_currentAnimatingMenuItemsIndex + 1);
            StartMenuItemTimer();
        }


        public override void IntroComplete()
        {
            base.IntroComplete();

            HighlightFirstUnplayedGame();
            StartMenuItemTimer();
        }


        /// <summary>
        /// Returns the previous group to Idle and plays Wiggle on group n, wrapping n to 0 past the
        /// last group; with six groups, 6 wraps to 0.
        /// </summary>
        private void AnimateMenuItems(int n)
        {
            _currentAnimatingMenuItemsIndex = n;
            if (_currentAnimatingMenuItemsIndex > _menuItemGroups.Count - 1)
                _currentAnimatingMenuItemsIndex = 0;

            int i;
            GameObject _go;
            Animator _animator;
            if (_currentMenuItemGroup != null)
            {
                for (i = 0; i < _currentMenuItemGroup.Count; i++)
                {
                    _go = (GameObject)_currentMenuItemGroup[i];
                    _animator = _go.GetComponent<Animator>();
                    _animator.Play("Idle");
                }
            }
           
            _currentMenuItemGroup = (ArrayList)_menuItemGroups[_currentAnimatingMenuItemsIndex];
            for (i = 0; i < _currentMenuItemGroup.Count; i++)
            {
                _go = (GameObject)_currentMenuItemGroup[i];
                _animator = _go.GetComponent<Animator>();
                _animator.Play("Wiggle");
            }
        }

        /// <summary>
        /// Walks GAME_ORDER_IDS in order and wiggles the group at the position of the first id
        /// whose profile entry has not been played; the index check stops the outer loop once one
        /// is found. If all have been played, no group moves until the first timer tick selects
        /// group 0.
        /// </summary>
        private void HighlightFirstUnplayedGame()
        {
            GameDataVO[] gameDataVOs = SB_UserProfileManager.instance.CurrentProfile.gameData;

            for (int i = 0; i < SB_Globals.GAME_ORDER_IDS.Length; i++)
            {
                if (_currentAnimatingMenuItemsIndex > -1)
                    break;

                foreach (GameDataVO gameDataVO in gameDataVOs)
                {
                    if (gameDataVO.id == SB_Globals.GAME_ORDER_IDS[i] && gameDataVO.hasBeenPlayed == false)
                    {
                        warn("*** Found unplayed game: " + gameDataVO.name);
                        AnimateMenuItems(i);
                        break;
                    }
                }
            }
            if (_currentAnimatingMenuItemsIndex < 0)
            {
                warn("*** All games have been played");
            }
        }


        private void OnUnplayedBtnHandler(SB_Button btn, string eventType)
        {
            if (eventType == "MouseOut")
            {
                btn.PlayAnimation("Pulsate", -1);
            }
        }


        protected override void OnBtnHandler(SB_Button btn, string eventType)
        {
            // Any button event, not just a release, resets the idle prompt.
            resetIdle();
            if (eventType == "MouseUp")
            {
                SB_SoundManager.instance.PlaySound("Audio/SFX/UI/SndButton1");
                switch (btn.name)
                {
                    case "ui_back_btn":
                        {
                            // Scene history is cleared before going back to profile selection.
                            SB_SceneHistory.instance.Reset();
                            PlayOutroAndLoad(SB_Globals.PROFILE_SELECTION);
                            break;
                        }
                    case "ui_parents_area_btn":
                        {
                            ShowPopup(SB_Globals.POPUP_GATING);
                            break;
                        }
                }
            }
        }

        private void resetIdle()
        {
            _idleCounter = _idleMax;
        }

        protected override void UpdateReady()
        {
            base.UpdateReady();

            // Counts down while the scene is ready; at zero it restarts the count and plays the
            // prompt only when no voice is already playing.
            _idleCounter -= Time.deltaTime;
            if (_idleCounter <= 0)
            {
                resetIdle();
                SB_SoundManager.instance.PlayVoiceIfNotPlaying(SB_Globals.VO_PATH + SB_Audio.VO_ZALVITIX + "vo_menu_tapanactivity");
            }



            if (Input.GetMouseButtonUp(0))
            {
                Vector3 mpos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                MenuPress(mpos);
                resetIdle();
            }
        }

        /// <summary>
        /// The index of each child of HitAreas selects GAME_ORDER[i], so the children must be in
        /// game order.
        /// </summary>
        private void MenuPress(Vector3 mpos)
        {
            GameObject HitAreas = transform.Find("HitAreas").gameObject;
            int count = HitAreas.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                GameObject hitArea = HitAreas.transform.GetChild(i).gameObject;
                BoxCollider2D hitAreacoll = hitArea.GetComponent<BoxCollider2D>();
                // Giving the point the collider's depth turns the Bounds test into a
                // point-in-rectangle check in that plane.
                mpos.z = hitAreacoll.transform.position.z;
                if (hitAreacoll.bounds.Contains(mpos))
                {
                    PlayOutroAndLoad(SB_Globals.GAME_ORDER[i]);
                }
            }
        }


        protected override void HandleOnPopupEvent(SB_BasePopup popup, string eventType)
        {
            base.HandleOnPopupEvent(popup, eventType);

            switch (eventType)
            {
                case Popups.SB_GatingPopup.GATING_SUCCESS:
                    LoadScene("ParentsArea", null, true);
                    break;
            }
        }


        protected override void StartLoadingNextScene()
        {
            // The loader is shown before the base starts loading.
            transform.Find("Loader").gameObject.SetActive(true);
            base.StartLoadingNextScene();
        }

        protected override void OnDestroy()
        {
            // Unsubscribing from the timer stops it from calling back into this scene after it is
            // gone.
            Destroy(transform.Find("Loader").gameObject);
            _menuItemGroups = null;
            _currentMenuItemGroup = null;
 
            _menuItemTimer.OnClockFinished -= HandleOnMenuItemTimerFinished;
            _menuItemTimer = null;
            base.OnDestroy();
        }
    }
}
