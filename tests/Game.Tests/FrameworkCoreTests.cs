/*
 * Plays the main game and the title scene through taps and waits, checking the scene's state
 * machine. Popups pause the scene and switch its buttons off, and a second popup replaces the
 * first at once. Closing a popup restores the kept state after its closing time. LoadScene runs
 * the outro before the next scene starts with the handed config.
 */
using UnityEngine;
using ValnoNor;
using ValnoNor.Base;
using ValnoNor.Controls;
using ValnoNor.Data;
using ValnoNor.History;
using ValnoNor.Popups;
using Xunit;

namespace Game.Tests
{
    public class FrameworkCoreTests : GameTest
    {
        [Fact]
        public void APopupPausesThePlayingSceneUntilItCloses()
        {
            MainGameScene game = PlayLevel(1);
            Tap("ui_pause_btn");
            Assert.Equal(SB_BaseScene.STATE_PAUSED, State(game));
            float distance = Field<float>(game, "_dist");
            Wait(1);
            // The distance stays frozen while the pause popup is shown.
            Assert.Equal(distance, Field<float>(game, "_dist"));

            Tap("panel/continue_btn");
            // Play resumes only after the popup's closing has run, which the 0.6 s wait covers.
            Wait(0.6f);
            Assert.Equal(SB_BaseScene.STATE_PLAYING, State(game));
            Wait(0.5f);
            Assert.True(Field<float>(game, "_dist") > distance);
        }

        [Fact]
        public void TheKeptStateIsPutBackBeforeTheCloseIsHandled()
        {
            MainGameScene game = PlayLevel(1);
            // Thirty-one seconds of play end the level with the game over popup. Replay then has
            // to restore the playing state.
            Wait(31);
            Assert.NotNull(Find("GameOverPopup(Clone)"));
            Wait(1);
            Tap("panel/replay_btn");
            Wait(0.6f);
            Assert.Equal(SB_BaseScene.STATE_PLAYING, State(game));
        }

        [Fact]
        public void APopupShownOverAnotherReplacesItAtOnce()
        {
            MainGameScene game = PlayLevel(1);
            Tap("ui_pause_btn");
            Wait(0.6f);
            Tap("panel/parentsarea_btn");
            SB_PopupManager popups = Field<SB_PopupManager>(game, "_popupManager");
            Assert.Equal(SB_Globals.POPUP_GATING, popups.CurrentPopupType);
            // The gating popup takes over at once, the pause popup is gone, and the scene stays
            // paused.
            Assert.Null(GameObject.Find("GamePausedPopup(Clone)"));
            Assert.Equal(SB_BaseScene.STATE_PAUSED, State(game));
        }

        [Fact]
        public void SceneButtonsAreOffWhileAPopupShowsAndAnInactiveButtonIgnoresPresses()
        {
            Open("Title");
            Assert.False(Find<SB_Button>("MenuButtons/Button2").isActive);
            // Tapping the inactive button leaves the scene on Title.
            Tap("MenuButtons/Button2");
            Wait(1);
            Assert.Equal("Title", Scene);

            PlayLevel(1);
            SB_Button pause = Find<SB_Button>("ui_pause_btn");
            Tap("ui_pause_btn");
            Assert.False(pause.isActive);
            Wait(0.6f);
            Tap("panel/continue_btn");
            Wait(0.6f);
            Assert.True(pause.isActive);
        }

        [Fact]
        public void LoadSceneHandsItsConfigToTheNextSceneAfterTheOutro()
        {
            Open("Title");
            SB_BaseScene title = Find<SB_BaseScene>("Title");
            KeyValueObject config = new KeyValueObject();
            config.SetKeyValue("stage", 3);
            title.LoadScene("MainGame", config);
            EngineLoop.Step();
            // The scene first enters its outro, and the scene change happens only after the 0.6 s
            // wait.
            Assert.Equal(SB_BaseView.STATE_OUTRO, State(title));
            Assert.Equal("Title", Scene);

            Wait(0.6f);
            Assert.Equal("MainGame", Scene);
            // A stage of 3 in the config arrives as a _currentLevel of 2, and the scene history
            // records Title as the previous scene.
            Assert.Equal(2, Field<int>(Find<MainGameScene>("MainGame"), "_currentLevel"));
            Assert.Equal("Title", SB_SceneHistory.instance.GetPreviousItem(false));
        }
    }
}
