/*
 * Shows help pages one at a time, stepping through the rows of HELP_PREFABS with prev_btn and
 * next_btn and wrapping at both ends. Each step destroys the current page, loads the help prefab
 * under help_holder, hides its close button, skips its intro, and sets the title from the config
 * XML entry "title_" followed by the row's game id.
 */
using UnityEngine;
using System.Collections.Generic;
using ValnoNor.Base;
using ValnoNor.Controls;
using ValnoNor.Utils;
using ValnoNor.Games.Common;


namespace ValnoNor.Scenes
{
    public class SB_HelpScene : SB_BaseScene
    {
        private GameObject _currentHelp;
        /// <summary>
        /// -1 means no page has been shown yet, so the first next press shows row 0 and the first
        /// prev press shows the last row.
        /// </summary>
        private int _helpIndex = -1;
        private SB_TextField _titleText;


        /// <summary>
        /// One row per help page; column 0 holds the game id used for the title lookup, while the
        /// prefab path comes from CreateHelpPrefab.
        /// </summary>
        public static string[,] HELP_PREFABS = new string[,]
        {
            {SB_Globals.GAME_ORDER_IDS[0].ToString(), string.Empty}
        };


        protected override void Start()
        {
            base.Start();
            _uiControls.ShowButtons(new List<string>(new string[] { "ui_back_btn" }));

            _titleText = transform.Find("text/title").GetComponent<SB_TextField>();
        }


        /// <summary>
        /// Left empty, so the base Init does not run, and no page appears until a navigation button
        /// is pressed.
        /// </summary>
        protected override void Init()
        {
        }


        private void ShowNextHelp()
        {
            _helpIndex++;
            // With the single row defined here, both next and prev always land on index 0.
            if (_helpIndex >= HELP_PREFABS.GetLength(0))
            {
                _helpIndex = 0;
            }
            CreateHelpPrefab();
        }


        private void ShowPreviousHelp()
        {
            _helpIndex--;
            if (_helpIndex < 0)
            {
                _helpIndex = HELP_PREFABS.GetLength(0) - 1;
            }
            CreateHelpPrefab();
        }


        /// <summary>
        /// Replaces the current page with a new instance placed at help_holder and parented to it;
        /// the page's own close button is turned off and its intro skipped.
        /// </summary>
        private void CreateHelpPrefab()
        {
            string gameID = HELP_PREFABS[_helpIndex, 0];
            string _prefabName = "Games/MainGame/MainGame_GameHelp_Prefab";

            _titleText.text = SB_Utils.GetNodeValueFromConfigXML("config/copy/help/text", "title_" + gameID, "id");

            GameObject helpHolderGameObject = transform.Find("help_holder").gameObject;

            if (_currentHelp != null)
            {
                Destroy(_currentHelp);
                _currentHelp = null;
            }

            GameObject go = (GameObject)Resources.Load(_prefabName, typeof(GameObject));
            _currentHelp = (GameObject)GameObject.Instantiate(go, helpHolderGameObject.transform.position, Quaternion.identity);
            _currentHelp.transform.parent = helpHolderGameObject.transform;
            // A unit local scale, so the page takes the holder's scale once and matches it.
            _currentHelp.transform.localScale = new Vector3(1, 1, 1);

            GameObject closeButton = _currentHelp.transform.Find("panel/close_btn").gameObject;
            closeButton.SetActive(false);

            Help helpInstance = _currentHelp.GetComponent<Help>();
            helpInstance.skipIntro = true;
        }


        protected override void OnBtnHandler(SB_Button btn, string eventType)
        {
            base.OnBtnHandler(btn, eventType);

            if (eventType == SB_Button.MOUSE_UP)
            {
                switch (btn.name)
                {
                    case "prev_btn":
                        {
                            ShowPreviousHelp();
                            break;
                        }
                    case "next_btn":
                        {
                            ShowNextHelp();
                            break;
                        }
                }
            }
        }
    }
}
