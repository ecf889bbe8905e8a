using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using ValnoNor;
using ValnoNor.Data;
using ValnoNor.Games.Common.VO;
using ValnoNor.Popups;
using ValnoNor.Sound;
using ValnoNor.User;
using Xunit;

namespace Game.Tests
{
    public class TreeGameTests : GameTest
    {
        static void Drag(Vector3 from, Vector3 to) => Drag(from.x, from.y, to.x - from.x, to.y - from.y);

        static Vector3 Middle(GameObject go) => go.GetComponent<BoxCollider2D>().bounds.center;

        static GameDataVO Level(int stage) => SB_UserProfileManager.instance.CurrentProfile.gameData[stage - 1];

        /// <summary>Plays a level to its end with the given score.</summary>
        static void FinishLevel(MainGameScene game, int score, float length)
        {
            Wait(length - 1.5f);
            typeof(MainGameScene).GetField("_score", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game, score);
            Wait(2f);
        }

        [Fact]
        public void ANutDroppedOnACutTreeOfItsTypeScoresAndRegrowsIt()
        {
            MainGameScene game = PlayLevel(3);
            Assert.Equal(3, Field<ArrayList>(game, "_buttons").Count);
            Wait(3);
            ArrayList cut = Field<ArrayList>(game, "_cutTrees");
            GameObject tree = (GameObject)cut[0];
            Assert.Equal("TreeCut", tree.GetComponent<Animator>().stateName);
            float x = tree.transform.position.x;
            GameObject button = (GameObject)Field<ArrayList>(game, "_buttons")[tree.GetComponent<TreeData>().type];
            Printed();

            Drag(Middle(button), Middle(tree));
            Assert.True(tree.transform.position.x < x);
            Assert.Equal("1", Text("GameText/ScoreText"));
            Assert.DoesNotContain(tree, cut.Cast<GameObject>());
            Assert.Contains("Audio/SFX/Games/SndThrow", Printed());
            Wait(1);
            Assert.Equal("TreeGrow", tree.GetComponent<Animator>().stateName);
            Assert.Empty(Field<ArrayList>(game, "_nuts"));
        }

        [Fact]
        public void FromLevelTwoAMissHintsOnTheFirstMissAndEveryThirdAfter()
        {
            MainGameScene game = PlayLevel(2);
            Assert.Equal(2, Field<ArrayList>(game, "_buttons").Count);
            Wait(0.5f);
            int[] hinted = new int[4];
            for (int miss = 0; miss < 4; miss++)
            {
                Printed();
                Drag(Middle(Find("Game/LogButton")), new Vector3(0, 0, 0));
                string said = Printed();
                Assert.Contains("Audio/SFX/Games/SndMiss", said);
                Assert.True(Find<tk2dSpriteAnimator>("Mouse/Mouse").IsPlaying("Mouse/miss1"));
                hinted[miss] = said.Contains("VO_TryADifferentTree_1") ? 1 : 0;
                Wait(0.6f);
            }
            Assert.Equal(new[] { 1, 0, 0, 1 }, hinted);
            Assert.Equal("0", Text("GameText/ScoreText"));

            PlayLevel(1);
            Drag(Middle(Find("Game/LogButton")), new Vector3(0, 0, 0));
            Assert.DoesNotContain("VO_TryADifferentTree_1", Printed());
        }

        [Fact]
        public void ThePawsFillStepByStepWithTheTimePlayed()
        {
            MainGameScene game = PlayLevel(1);
            Wait(15);
            int steps = (int)(572 * Field<float>(game, "_dist") / 30f);
            ArrayList paws = Field<ArrayList>(game, "_progress");
            Assert.Equal(26, paws.Count);
            for (int a = 0; a < 26; a++)
            {
                int expected = System.Math.Max(0, System.Math.Min(22, steps - a * 22));
                Assert.Equal("progress_loaded" + expected, ((GameObject)paws[a]).GetComponent<tk2dBaseSprite>().CurrentSprite.name);
            }
            Assert.Equal("progress_loaded22", ((GameObject)paws[0]).GetComponent<tk2dBaseSprite>().CurrentSprite.name);
        }

        [Fact]
        public void AnIdlePromptAndTheEncouragementsPlayOnTime()
        {
            PlayLevel(1);
            Printed();
            Wait(3.2f);
            string early = Printed();
            Assert.Contains("Localised/VO/Gruffalo/VO_", early);
            Wait(7.5f);
            Assert.Contains("Localised/VO/Gruffalo/VO_", Printed());
            Wait(14f);
            string late = Printed();
            Assert.True(late.Contains("VO_AlmostThere_6") || late.Contains("VO_TheWholeWood_4"));

            int[] seen = new int[3];
            MethodInfo idle = typeof(MainGameScene).GetMethod("PlayIdleVO", BindingFlags.Instance | BindingFlags.NonPublic);
            string[] lines = { "VO_DragTheTree_3", "VO_MatchTheTrees_6", "VO_HaveAGoPlanting_5" };
            for (int i = 0; i < 20; i++)
            {
                Wait(AudioClip.CLIP_LENGTH + 0.1f);
                Printed();
                idle.Invoke(Find<MainGameScene>("MainGame"), null);
                string said = Printed();
                for (int l = 0; l < 3; l++) if (said.Contains(lines[l])) seen[l]++;
            }
            Assert.All(seen, count => Assert.True(count > 0));
        }

        [Fact]
        public void GameOverAwardsStickersByScoreAndKeepsTheBest()
        {
            MainGameScene game = PlayLevel(1);
            FinishLevel(game, 13, 30);
            Assert.Equal(2, Level(1).skillLevel);
            Assert.Equal(13, Level(1).userContent.GetValue("highscore"));
            string said = Printed();
            Assert.Contains("VO_Amazing_2", said);
            Assert.Equal("Amazing!", Text("text/title"));
            Assert.Equal("Highscore: 13", Text("text/body"));
            Wait(0.8f);
            int counting = int.Parse(Text("text/score"));
            Assert.InRange(counting, 1, 12);
            Wait(2);
            Assert.Equal("13", Text("text/score"));
            Assert.Equal("leaf1_panel_collected", Sprite("item2/pic"));
            Assert.Equal("win", Find<Animator>("panel/item2").stateName);
            Assert.Equal("tree1_panel_collect", Sprite("item3/pic"));

            Tap("panel/replay_btn");
            Wait(1);
            FinishLevel(game, 5, 30);
            Assert.Equal(2, Level(1).skillLevel);
            Assert.Equal("Very Good!", Text("text/title"));
            Assert.Equal("Highscore: 13", Text("text/body"));
            Assert.Contains("VO_VeryGood_7", Printed());
        }

        [Fact]
        public void AfterGameOverNextGoesOnReplayRepeatsWithoutTheLevelVoiceAndMenuGoesToTitle()
        {
            MainGameScene game = PlayLevel(1);
            FinishLevel(game, 20, 30);
            Wait(1);
            Printed();
            Tap("panel/replay_btn");
            Wait(1);
            Assert.Equal(ValnoNor.Base.SB_BaseScene.STATE_PLAYING, State(game));
            Assert.DoesNotContain("VO_EnglishOak_4", Printed());

            FinishLevel(game, 1, 30);
            Wait(1);
            Tap("panel/next_btn");
            Wait(1);
            Assert.Equal(1, Field<int>(Find<MainGameScene>("MainGame"), "_currentLevel"));

            game = PlayLevel(3);
            FinishLevel(game, 1, 60);
            Wait(1);
            Tap("panel/next_btn");
            Wait(1);
            Assert.Equal("Title", Scene);

            game = PlayLevel(2);
            FinishLevel(game, 1, 45);
            Wait(1);
            Tap("panel/menu_btn");
            EngineLoop.Step();
            Assert.Equal("Title", Scene);
        }

        [Fact]
        public void ProgressIsSavedForTheTitleAndTheNextRun()
        {
            Open("Title");
            Tap("MenuButtons/Button1");
            Wait(2);
            Tap("panel/play_btn");
            Tap("panel/play_btn");
            Wait(1);
            FinishLevel(Find<MainGameScene>("MainGame"), 6, 30);
            Wait(1);
            Tap("panel/menu_btn");
            Wait(1);
            Assert.True(Find<ValnoNor.Controls.SB_Button>("MenuButtons/Button2").isActive);
            Assert.Equal("sticker1_collected", Sprite("Button1/Content/Sticker1/Icon"));

            EngineLoop.Quit();
            EngineLoop.Reset();
            SB_UserProfileManager.instance.CurrentProfile = null;
            Open("Title");
            Assert.True(Find<ValnoNor.Controls.SB_Button>("MenuButtons/Button2").isActive);
            Assert.Equal("sticker1_collected", Sprite("Button1/Content/Sticker1/Icon"));
        }

        [Fact]
        public void AFirstPlayShowsTheFactSheetAndTheLevelVoiceWaitsForIt()
        {
            Open("Title");
            Tap("MenuButtons/Button1");
            Wait(2);
            Assert.Equal("tree_5", Sprite("panel/panel_bg"));
            Assert.DoesNotContain("VO_EnglishOak_4", Printed());
            Tap("panel/play_btn");
            Assert.Equal("tree_2", Sprite("panel/panel_bg"));
            Assert.Contains("VO_EnglishOak_4", Printed());
            Tap("panel/play_btn");
            Wait(1);
            Assert.Null(GameObject.Find("FactSheetPopup(Clone)"));

            KeyValueObject config = new KeyValueObject();
            config.SetKeyValue("stage", 2);
            ValnoNor.Base.SB_BaseScene.SCENE_CONFIG_OBJECT = config;
            EngineLoop.LoadScene("MainGame");
            Wait(1);
            Assert.Equal("tree_3", Sprite("panel/panel_bg"));
            Assert.Contains("VO_SilverBirch_10", Printed());
        }

        [Fact]
        public void ThePausePopupsOptions()
        {
            MainGameScene game = PlayLevel(2);
            Tap("ui_pause_btn");
            Wait(0.6f);
            Assert.Equal("Music", Text("music_btn/label"));
            Tap("panel/music_btn");
            Assert.True(SB_SoundManager.instance.muted);
            Assert.Equal("ui_musicoff", Sprite("music_btn/Sprite"));
            Tap("panel/music_btn");
            Assert.False(SB_SoundManager.instance.muted);

            Tap("panel/howtoplay_btn");
            Wait(0.6f);
            Assert.NotNull(Find("GameHelpPopup(Clone)"));
            Tap("panel/close_btn");
            Assert.NotNull(Find("GamePausedPopup(Clone)"));
            Wait(0.6f);

            Tap("panel/parentsarea_btn");
            Wait(0.6f);
            for (int i = 0; i < 3; i++) AnswerGate(false);
            Assert.NotNull(Find("GamePausedPopup(Clone)"));
            Wait(0.6f);

            Tap("panel/parentsarea_btn");
            Wait(0.6f);
            AnswerGate(true);
            Wait(1);
            Assert.Equal("ParentsArea", Scene);
            Assert.Equal(1, SB_Globals.GAME_LEVEL);

            PlayLevel(1);
            Tap("ui_pause_btn");
            Wait(0.6f);
            Tap("panel/menu_btn");
            Wait(0.1f);
            Assert.Equal("Title", Scene);
        }

        [Fact]
        public void TheHelpTutorialRepeatsItsSlideUntilTheVoiceIsDone()
        {
            PlayLevel(1);
            Tap("ui_pause_btn");
            Wait(0.6f);
            Printed();
            Tap("panel/howtoplay_btn");
            Wait(0.6f);
            GameObject help = Find("GameHelpPopup(Clone)");
            Assert.Equal("Slide1", help.GetComponent<Animator>().stateName);
            Assert.Contains("VO_DragTheTree_3", Printed());

            Wait(1);
            help.SendMessage("ExtendedAnimationEvent", "AnimationComplete");
            Assert.Equal("Slide1", help.GetComponent<Animator>().stateName);
            Assert.False(Field<bool>(help.GetComponent<ValnoNor.Games.AnimalMaker.MainGameHelpPopup>(), "_tutorialComplete"));

            help.SendMessage("ExtendedAnimationEvent", "SwitchOak");
            Assert.Equal("oaktree", Sprite("panel/tree"));
            help.SendMessage("ExtendedAnimationEvent", "ResetOak");
            Assert.Equal("oakshadow", Sprite("panel/tree"));

            Wait(10);
            help.SendMessage("ExtendedAnimationEvent", "AnimationComplete");
            Printed();
            EngineLoop.Step();
            Assert.Contains("VO_DragTheTree_3", Printed());
        }

        [Fact]
        public void TheGateCanAskEveryAnswer()
        {
            Open("Title");
            Tap("ui_parents_area_btn");
            Wait(0.6f);
            SB_GatingPopup gate = Find<SB_GatingPopup>("GatingPopup(Clone)");
            MethodInfo createSum = typeof(SB_GatingPopup).GetMethod("CreateSum", BindingFlags.Instance | BindingFlags.NonPublic);
            bool[] asked = new bool[10];
            for (int i = 0; i < 60; i++)
            {
                createSum.Invoke(gate, null);
                asked[Field<int>(gate, "_sum")] = true;
            }
            Assert.True(asked[4] && asked[6] && asked[7] && asked[8] && asked[9]);
        }
    }
}
