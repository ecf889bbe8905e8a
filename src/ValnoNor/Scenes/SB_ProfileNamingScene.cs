/*
 * Lets the player type a profile name on the on-screen keyboard. Each ready frame copies the
 * keyboard text into the name field and shows the OK button only while that text is not empty.
 * Pressing OK stores the name on the current profile, hides the keyboard, queues a greeting and
 * moves to the profile picture scene. The parents button opens a gating popup, and success in that
 * popup loads ParentsArea.
 */
using UnityEngine;
using System.Collections.Generic;
using ValnoNor.Base;
using ValnoNor.Controls;
using ValnoNor.Utils;
using ValnoNor.User;
using ValnoNor.Sound;


namespace ValnoNor.Scenes
{
    public class SB_ProfileNamingScene : SB_BaseScene
    {
        private float _idleCounter;
        private float _idleMax = 10f;
        private int _idleNum = 1;

        private SB_TextField _titleText;
        private SB_TextField _profileNameText;
        private SB_Keyboard _keyboard;

        private string _namePromptTxt;

        private bool _userInput;
        private string _inputText;
        private SB_Button _okButton;
        
        
        protected override void Start()
        {
            base.Start();
            _uiControls.ShowButtons(new List<string>(new string[] { "ui_back_btn", "SB_SoundToggleControls", "ui_parents_area_btn" }));
            // OK starts hidden; UpdateReady shows it once text has been typed.
            _okButton = transform.Find("ok_btn").GetComponent<SB_Button>();
            _okButton.gameObject.SetActive(false);

            _keyboard = transform.Find("Keyboard").GetComponent<SB_Keyboard>();
        }


        protected override void Init()
        {
            base.Init();

            _titleText = GameObject.Find("text/title").GetComponent<SB_TextField>();
            _profileNameText = GameObject.Find("profile_name/text_input").GetComponent<SB_TextField>();

            // perform a lookup into Config.xml	
            _titleText.text = SB_Utils.GetNodeValueFromConfigXML("config/copy/profile_naming/text", "title", SB_Globals.ID_ATTRIBUTE);

            // The prompt text is empty, so ProfileNameIsValid accepts any name that is not empty.
            _namePromptTxt = string.Empty;

            SB_SoundManager.instance.PlayVoiceQueued(SB_Globals.VO_PATH + SB_Audio.VO_ZALVITIX + "vo_profile_whatsyourname");
        }

        protected override void UpdateReady()
        {
            base.UpdateReady();
            // The field is overwritten every frame, so the keyboard is the only source of the
            // name.
            _profileNameText.text = _keyboard.GetString();
            if (_profileNameText.text.Length > 0)
                _okButton.gameObject.SetActive(true);
            else
                _okButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Valid in test mode, or when the field differs from the prompt text; with the empty
        /// prompt, "" fails and "abc" passes.
        /// </summary>
        private bool ProfileNameIsValid()
        {
            if (SB_Globals.TEST_MODE)
                return true;
            if (_profileNameText.text != _namePromptTxt)
                return true;

            return false;
        }


        /// <summary>
        /// Does nothing for a name that is not valid. The name is set on the current profile
        /// object, and the scene change goes through PlayOutroAndLoad.
        /// </summary>
        private void OKBtnPressed()
        {
            SB_ProfileVO currentProfile = SB_UserProfileManager.instance.CurrentProfile;

            if (ProfileNameIsValid())
            {
                _keyboard.HideKeyboard();
                currentProfile.name = _profileNameText.text;
                warn("currentProfile.name: " + currentProfile.name);
                SB_SoundManager.instance.PlayVoiceQueued(SB_Globals.VO_PATH + SB_Audio.VO_ZALVITIX + "vo_profile_hello");
                PlayOutroAndLoad(SB_Globals.PROFILE_PIC);
            }
        }



        /// <summary>
        /// Only release events are handled, and only the parents and OK buttons have cases.
        /// </summary>
        protected override void OnBtnHandler(SB_Button btn, string eventType)
        {
            if (eventType == SB_Button.MOUSE_UP)
            {
                log("Pressed: " + btn.name);
                switch (btn.name)
                {
                    case "ui_parents_area_btn":
                        {
                            ShowPopup(SB_Globals.POPUP_GATING);
                            break;
                        }
                    case "ok_btn":
                        {
                            OKBtnPressed();
                            break;
                        }
                }
            }
        }

        protected override void HandleOnPopupEvent(SB_BasePopup popup, string eventType)
        {
            base.HandleOnPopupEvent(popup, eventType);

            int popupType = _popupManager.CurrentPopupType;

            switch (eventType)
            {
                case Popups.SB_GatingPopup.GATING_SUCCESS:
                    {
                        // Loads ParentsArea only when the popup current at this point is the
                        // gating popup.
                        if (popupType == SB_Globals.POPUP_GATING)
                        {
                            LoadScene("ParentsArea", null, true);
                        }
                        break;
                    }
            }
        }


        protected override void StartLoadingNextScene()
        {
            // Hides the keyboard and shows the loader before the base starts loading.
            _keyboard.HideKeyboard();
            transform.Find("Loader").gameObject.SetActive(true);
            base.StartLoadingNextScene();
        }

        protected override void OnDestroy()
        {
            // Destroys the loader object, then each text and keyboard component that is set,
            // clearing its field.
            Destroy(transform.Find("Loader").gameObject);
            if (_titleText != null)
            {
                Destroy(_titleText);
                _titleText = null;
            }

            if (_profileNameText != null)
            {
                Destroy(_profileNameText);
                _profileNameText = null;
            }

            if (_keyboard != null)
            {
                Destroy(_keyboard);
                _keyboard = null;
            }

            base.OnDestroy();
        }
    }
}
