using System.Reflection;
using UnityEngine;
using ValnoNor;
using ValnoNor.Controls;
using ValnoNor.Games.Common.VO;
using ValnoNor.Scenes.Title;
using ValnoNor.User;
using Xunit;

namespace Game.Tests
{
    public class SplashTitleTests : GameTest
    {
        static string Anim(string path) => Find<Animator>(path).stateName;

        [Fact]
        public void TheSplashPlaysItsSlidesOnTapsThenLoadsTheTitle()
        {
            Load("Splash");
            string started = Printed();
            Assert.Contains("[audio] Audio/Music/GruffaloLoop volume 0.3 loop", started);
            Assert.Contains("[audio] Audio/SFX/EarlyEveningBirds volume 0.5 loop", started);
            Assert.Equal("Intro", Anim("Splash"));

            for (int slide = 1; slide <= 3; slide++)
            {
                TapAt(0, 0);
                Assert.Equal("Slide" + slide, Anim("Splash"));
            }
            TapAt(0, 0);
            Assert.Equal("Outro", Anim("Splash"));
            Wait(0.2f);
            TapAt(0, 0);
            Assert.Equal("Outro", Anim("Splash"));
            Assert.InRange(Find<tk2dBaseSprite>("BBC_Valnonor").color.a, 0f, 0.99f);
            Wait(0.4f);
            Assert.Equal("Title", Scene);
        }

        [Fact]
        public void TheSplashTimelineEventsDoWhatTheySay()
        {
            Load("Splash");
            GameObject splash = Find("Splash");
            splash.SendMessage("BringCharOn");
            Assert.Equal(-239f, Find("Splash/Gruffalo").transform.position.x);
            Assert.Equal(-68.7f, Find("Splash/Mouse").transform.position.x);
            splash.SendMessage("PlayGruffaloAnims");
            Assert.Equal("GruffaloIntro", Anim("Splash/Gruffalo"));
            Assert.Equal("MouseIntro", Anim("Splash/Mouse"));

            Printed();
            splash.SendMessage("PlayVO", "title");
            splash.SendMessage("PlayVO", "text1");
            splash.SendMessage("PlaySFX", "SndThrow");
            splash.SendMessage("PlayPop");
            string said = Printed();
            Assert.Contains("VO_TheVanishingWood_2", said);
            Assert.DoesNotContain("VO_MainLineCouplet_3", said);
            Assert.Contains("Audio/SFX/Games/SndThrow volume 1", said);
            Assert.Contains("Audio/SFX/Games/SndGrow volume 0.03", said);
            Assert.Contains("Audio/SFX/Games/SndRustle volume 0.6", said);
            Wait(AudioClip.CLIP_LENGTH + 0.1f);
            Assert.Contains("VO_MainLineCouplet_3", Printed());

            splash.SendMessage("FadeOutObject", "MagicLightIn");
            splash.SendMessage("FadeOutObject", "title2");
            Wait(0.25f);
            Assert.InRange(Find<tk2dBaseSprite>("BBC_Karrot").color.a, 0.4f, 0.6f);
            Assert.InRange(Find<tk2dBaseSprite>("title2").color.a, 0.2f, 0.3f);
            Wait(1f);
            Assert.Equal(1f, Find<tk2dBaseSprite>("BBC_Karrot").color.a);
        }

        [Fact]
        public void TitleLevelsOpenInTurnWithTheirStickers()
        {
            Open("Title");
            Assert.True(Find<SB_Button>("MenuButtons/Button1").isActive);
            Assert.False(Find<SB_Button>("MenuButtons/Button2").isActive);

            GameDataVO[] games = SB_UserProfileManager.instance.CurrentProfile.gameData;
            games[0].hasBeenPlayed = true;
            games[0].skillLevel = 2;
            games[1].skillLevel = 1;
            SB_UserProfileManager.instance.SaveProfileData(SB_UserProfileManager.instance.CurrentProfile);
            Open("Title");
            Assert.True(Find<SB_Button>("MenuButtons/Button2").isActive);
            Assert.False(Find<SB_Button>("MenuButtons/Button3").isActive);
            Assert.Equal("sticker2_collected", Sprite("Button1/Content/Sticker2/Icon"));
            Assert.Equal("sticker_bg_orange", Sprite("Button1/Content/Sticker2/Background"));
            Assert.Equal("sticker3_collect", Sprite("Button1/Content/Sticker3/Icon"));

            Tap("MenuButtons/Button3");
            Wait(1);
            Assert.Equal("Title", Scene);
            Tap("MenuButtons/Button2");
            Wait(1);
            Assert.Equal("MainGame", Scene);
            Assert.Equal(1, Field<int>(Find<MainGameScene>("MainGame"), "_currentLevel"));
            Assert.Equal(1, ValnoNor.Base.SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("skillLevel"));
        }

        [Fact]
        public void ANewlyUnlockedLevelsPadlockOpensOnceAndLeavesItsButtonOn()
        {
            GameDataVO[] games = SB_UserProfileManager.instance.CurrentProfile.gameData;
            games[0].hasBeenPlayed = true;
            games[1].skillLevel = 1;
            games[1].unlockRequired = true;
            SB_UserProfileManager.instance.SaveProfileData(SB_UserProfileManager.instance.CurrentProfile);
            Open("Title");
            Wait(0.1f);
            Assert.Null(GameObject.Find("Button2/Content/Locked"));
            Assert.Equal("sticker1_collected", Sprite("Button2/Content/Sticker1/Icon"));
            Assert.True(Find<SB_Button>("MenuButtons/Button2").isActive);

            MethodInfo unlock = typeof(ValnoNor.Scenes.SB_TitleScene).GetMethod("UnlockButton", BindingFlags.Instance | BindingFlags.NonPublic);
            unlock.Invoke(Find<ValnoNor.Scenes.SB_TitleScene>("Title"), new object[] { 3, true });
            Wait(0.6f);
            Assert.Null(GameObject.Find("Button3/Content/Locked"));
            Assert.True(Find<SB_Button>("MenuButtons/Button3").isActive);
        }

        [Fact]
        public void ThePromoAlternatesAndItsStoreLinkOpensOnlyPastTheGate()
        {
            Open("Title");
            Assert.Equal("promo/game1", Sprite("AppPromoButton/Content/img"));
            EngineLoop.Quit();
            EngineLoop.Reset();
            Open("Title");
            Assert.Equal("promo/game2", Sprite("AppPromoButton/Content/img"));

            SB_Globals.PLATFORM_ID = 2;
            Tap("AppPromoButton");
            Wait(0.6f);
            Assert.Null(GameObject.Find("panel/game1"));
            Tap("panel/game2/play_btn2");
            Wait(0.6f);
            AnswerGate(true);
            Assert.DoesNotContain("[open url]", Printed());
            Wait(0.6f);
            string opened = Printed();
            Assert.Contains("event PopupShown_AppPromo_RoomOnTheBroom_ExitLinkClicked", opened);
            Assert.Contains("[open url] https://www.amazon.co.uk/dp/EXAMPLE0002", opened);

            Tap("AppPromoButton");
            Wait(0.6f);
            Tap("panel/game2/play_btn2");
            Wait(0.6f);
            for (int i = 0; i < 3; i++) AnswerGate(false);
            Wait(0.6f);
            Assert.Null(GameObject.Find("GatingPopup(Clone)"));
            Assert.DoesNotContain("[open url]", Printed());
        }

        [Fact]
        public void TheParentsButtonLoadsTheParentsAreaOnceTheGateHasClosed()
        {
            Open("Title");
            Tap("ui_parents_area_btn");
            Wait(0.6f);
            AnswerGate(true);
            Assert.NotNull(Find("GatingPopup(Clone)"));
            Wait(1.2f);
            Assert.Equal("ParentsArea", Scene);
        }

        [Fact]
        public void TheFactSheetPagesWrapAndShowEachLevelsStickers()
        {
            SB_UserProfileManager.instance.CurrentProfile.gameData[1].skillLevel = 1;
            SB_UserProfileManager.instance.SaveProfileData(SB_UserProfileManager.instance.CurrentProfile);
            Open("Title");
            Tap("YorkshireTeaButton");
            Wait(0.6f);
            Assert.Equal("tree_1", Sprite("panel/panel_bg"));
            Assert.Null(GameObject.Find("panel/item1/pic"));
            Tap("Pagination/prev_btn");
            Assert.Equal("tree_4", Sprite("panel/panel_bg"));
            Assert.Equal("nut3_panel_collect", Sprite("item1/pic"));
            Tap("Pagination/prev_btn");
            Assert.Equal("nut2_panel_collected", Sprite("item1/pic"));
            Assert.Equal("leaf2_panel_collect", Sprite("item2/pic"));
            Tap("Pagination/next_btn");
            Tap("Pagination/next_btn");
            Assert.Equal("tree_1", Sprite("panel/panel_bg"));
            Tap("Pagination/next_btn");
            Assert.Equal("nut1_panel_collect", Sprite("item1/pic"));
        }

        [Fact]
        public void TheTitleCharactersBlinkOnEveryThirdTimeoutAndReturnToIdle()
        {
            Open("Title");
            MethodInfo select = typeof(IntroGruffalo).GetMethod("SelectRandomState", BindingFlags.Instance | BindingFlags.NonPublic);
            MethodInfo selectMouse = typeof(MouseAnimator).GetMethod("SelectRandomState", BindingFlags.Instance | BindingFlags.NonPublic);
            IntroGruffalo gruffalo = Find<IntroGruffalo>("Title/Gruffalo");
            MouseAnimator mouse = Find<MouseAnimator>("Title/Mouse");
            for (int i = 0; i < 2; i++)
            {
                select.Invoke(gruffalo, null);
                Assert.Contains(State(gruffalo), new[] { IntroGruffalo.STATE_IDLE, IntroGruffalo.STATE_LOOK_RIGHT });
                selectMouse.Invoke(mouse, null);
                Assert.False(Find<Renderer>("Mouse/mouseBlink").enabled);
            }
            select.Invoke(gruffalo, null);
            selectMouse.Invoke(mouse, null);
            Assert.True(Find<tk2dSpriteAnimator>("head/blink").IsPlaying("blink"));
            Assert.True(Find<Renderer>("Mouse/mouseBlink").enabled);
            Wait(0.6f);
            Assert.Equal(IntroGruffalo.STATE_IDLE, State(gruffalo));
            Assert.Equal(MouseAnimator.STATE_IDLE, State(mouse));
            Assert.False(Find<Renderer>("Mouse/mouseBlink").enabled);

            tk2dSpriteAnimator woodpecker = Find<tk2dSpriteAnimator>("Title/Woodpecker");
            woodpecker.Play("peck");
            Wait(0.6f);
            Assert.True(woodpecker.IsPlaying("idle"));
        }
    }
}
