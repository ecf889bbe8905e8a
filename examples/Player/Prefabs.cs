/*
 * Registers one builder function for each resource path with EngineLoop. UIControls is keyed by
 * the same constant that SB_BaseScene.Start passes to Resources.Load. Each builder makes a root
 * object carrying the controls or popup script and names its children the way the scripts find
 * them by path. For example, GameOver builds panel/text/title and panel/text/body, which
 * SB_BasePopup.SetText writes to, and every popup but GamePaused has the close_btn that
 * SB_BasePopup.OnBtnHandler answers.
 */
using UnityEngine;
using ValnoNor.Base;
using ValnoNor.Controls;
using ValnoNor.Games.AnimalMaker;
using ValnoNor.Popups;
using static Player.Build;

namespace Player
{
    /// <summary>
    /// The prefabs the scripts load by path: the footer controls and the popups. Popups sit at z -10, above
    /// the scenes, and each one's buttons are in the places the scripts look for them.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// Popups use a z of -10, lower than the footer controls at -5 and the scene content built
        /// at 0.
        /// </summary>
        const float POPUP_Z = -10f;

        /// <summary>
        /// Scenes.RegisterAll calls this after registering the scenes, so one call from
        /// Program.Main covers both.
        /// </summary>
        public static void RegisterAll()
        {
            EngineLoop.RegisterPrefab(SB_BaseScene.UI_CONTROLS_PREFAB, UIControls);
            EngineLoop.RegisterPrefab("Prefabs/Gating_Popup_Prefab", Gating);
            EngineLoop.RegisterPrefab("Prefabs/GamePaused_Popup_Prefab", GamePaused);
            EngineLoop.RegisterPrefab("Prefabs/SB_GameOverPopup_Prefab", GameOver);
            EngineLoop.RegisterPrefab("Prefabs/Factsheet_Popup_Prefab", FactSheet);
            EngineLoop.RegisterPrefab("Prefabs/Promo_Popup_Prefab", Promo);
            EngineLoop.RegisterPrefab("Games/MainGame/MainGame_GameHelp_Prefab", GameHelp);
        }

        static GameObject UIControls()
        {
            GameObject root = Obj("UIControls", null, 0, 0, -5);
            root.AddComponent<SB_UIControls>();
            // The menu and back buttons share the corner at (-462, 334), and the pause and parents
            // area buttons share (462, 334). All of them start inactive because of the loop below.
            Button("ui_menu_btn", root, -462, 334);
            Button("ui_back_btn", root, -462, 334);
            Button("ui_pause_btn", root, 462, 334);
            Button("ui_parents_area_btn", root, 462, 334);
            Sprite("SB_SoundToggleControls", root, "ui_sound", 380, 334);
            // Deactivates every child while the root itself stays active.
            for (int i = 0; i < root.transform.childCount; i++) root.transform.GetChild(i).gameObject.SetActive(false);
            return root;
        }

        /// <summary>
        /// Puts the popup script T on a root at POPUP_Z and hands back the "panel" sprite through
        /// the out parameter. Callers build everything under panel, which is the first step of the
        /// "panel/..." paths the popups use.
        /// </summary>
        static GameObject Popup<T>(string name, out GameObject panel) where T : SB_BasePopup
        {
            GameObject root = Obj(name, null, 0, 0, POPUP_Z);
            root.AddComponent<T>();
            panel = Sprite("panel", root, "popup_panel");
            return root;
        }

        static GameObject Gating()
        {
            GameObject root = Popup<SB_GatingPopup>("GatingPopup", out GameObject panel);
            GameObject question = Obj("question", panel, 0, 100);
            string[] fields = { "num1", "operator", "num2", "equals", "sum" };
            // Places the five fields 100 apart starting at -200, so "num1" is at x -200 and "sum"
            // is at x 200.
            for (int i = 0; i < fields.Length; i++) Text(fields[i], question, -200 + i * 100, 0);
            GameObject inputs = Obj("input_buttons", panel, 0, -100);
            // Builds input_1 to input_9 at x = -400 + (n - 1) * 100, from -400 up to 400. Each
            // button gets a "label" text child.
            for (int n = 1; n <= 9; n++) LabelledButton("input_" + n, inputs, -400 + (n - 1) * 100, 0);
            // Naming the button close_btn makes its release emit OPTION_CLOSE and then play the
            // Outro, through SB_BasePopup.OnBtnHandler.
            Button("close_btn", panel, 400, 250);
            return root;
        }

        static GameObject GamePaused()
        {
            GameObject root = Popup<SB_GamePausedPopup>("GamePausedPopup", out GameObject panel);
            // LabelledButton returns the button it made, so this "Sprite" child sits beside
            // "label" under music_btn.
            Sprite("Sprite", LabelledButton("music_btn", panel, -300, 0), "ui_musicon");
            LabelledButton("parentsarea_btn", panel, -150, 0);
            LabelledButton("howtoplay_btn", panel, 0, 0);
            LabelledButton("menu_btn", panel, 150, 0);
            LabelledButton("continue_btn", panel, 300, 0);
            return root;
        }

        static GameObject GameOver()
        {
            GameObject root = Popup<SB_GameOverPopup>("GameOverPopup", out GameObject panel);
            Button("menu_btn", panel, -150, -200);
            Button("replay_btn", panel, 0, -200);
            Button("next_btn", panel, 150, -200);
            // The title and body fields end up at panel/text/title and panel/text/body, the paths
            // SB_BasePopup.SetText writes. Score sits under them at y -80.
            GameObject text = Obj("text", panel, 0, 200);
            Text("title", text, 0, 0);
            Text("body", text, 0, -40);
            Text("score", text, 0, -80);
            for (int n = 1; n <= 3; n++)
            {
                // With x = (n - 2) * 150, the three items sit at x -150, 0 and 150. Each one gets
                // an Animator and a "pic" sprite.
                GameObject item = Obj("item" + n, panel, (n - 2) * 150, 0);
                item.AddComponent<Animator>();
                Sprite("pic", item, "sticker");
            }
            return root;
        }

        static GameObject FactSheet()
        {
            GameObject root = Popup<FactSheetPopup>("FactSheetPopup", out GameObject panel);
            Sprite("panel_bg", panel, "tree_1");
            GameObject pagination = Obj("Pagination", panel, 0, -250);
            Button("prev_btn", pagination, -100, 0);
            Button("next_btn", pagination, 100, 0);
            // Pagination and play_btn are built but start inactive.
            pagination.SetActive(false);
            Button("play_btn", panel, 0, -250).SetActive(false);
            // Uses the same three-item layout as GameOver, but these items get no Animator.
            for (int n = 1; n <= 3; n++) Sprite("pic", Obj("item" + n, panel, (n - 2) * 150, 0), "sticker");
            Button("close_btn", panel, 400, 250);
            return root;
        }

        static GameObject Promo()
        {
            GameObject root = Popup<PromoPopup>("PromoPopup", out GameObject panel);
            // Each play button is a child of its game sprite, placed 150 below it.
            Button("play_btn1", Sprite("game1", panel, "promo_game1"), 0, -150);
            Button("play_btn2", Sprite("game2", panel, "promo_game2"), 0, -150);
            Button("close_btn", panel, 400, 250);
            return root;
        }

        static GameObject GameHelp()
        {
            GameObject root = Popup<MainGameHelpPopup>("GameHelpPopup", out GameObject panel);
            Sprite("panel_bg", panel, "help_bg");
            // The finger gets a tk2dSpriteAnimator as well as its sprite.
            Animated("finger", panel, "finger", 0, -100);
            Sprite("tree", panel, "oakshadow", 100, 0);
            Button("close_btn", panel, 400, 250);
            return root;
        }
    }
}
