using UnityEngine;
using ValnoNor.Games.Common;
using ValnoNor.History;
using ValnoNor.User;
using Xunit;

namespace Game.Tests
{
    public class FrameworkScenesTests : GameTest
    {
        static string Anim(string path) => Find<Animator>(path).stateName;

        [Fact]
        public void TheMainMenuWigglesItsGroupsInTurnAndNagsWhenIdle()
        {
            Open("MainMenu");
            Assert.Equal("Wiggle", Anim("BoxItems/animal1"));
            Assert.Equal("Wiggle", Anim("BoxItems/animal2"));
            Wait(2.1f);
            Assert.Equal("Idle", Anim("BoxItems/animal1"));
            Assert.Equal("Wiggle", Anim("BoxItems/char1"));
            Printed();
            Wait(13);
            Assert.Contains("Localised/VO/Zalvitix/vo_menu_tapanactivity", Printed());
        }

        [Fact]
        public void TheMainMenuStartsAGameFromItsHitAreaBehindTheLoader()
        {
            Open("MainMenu");
            GameObject loader = Find("MainMenu").transform.Find("Loader").gameObject;
            ValnoNor.Utils.SB_TextField loading = loader.transform.Find("loadingtxt").GetComponent<ValnoNor.Utils.SB_TextField>();
            Tap("HitAreas/hit_MainGame");
            Wait(0.6f);
            Assert.Equal("MainGame", Scene);
            Assert.True(loader.activeSelf);
            Assert.Equal("Loading...", loading.text);
        }

        [Fact]
        public void TheMainMenusBackAndParentsButtons()
        {
            Open("MainMenu");
            SB_SceneHistory.instance.AddItem("Title");
            Tap("ui_back_btn");
            Wait(0.6f);
            Assert.Equal("ProfileSelection", Scene);
            Assert.Equal("MainMenu", SB_SceneHistory.instance.GetPreviousItem(true));
            Assert.Null(SB_SceneHistory.instance.GetPreviousItem(false));

            Open("MainMenu");
            Tap("ui_parents_area_btn");
            Wait(0.6f);
            AnswerGate(true);
            Assert.Equal("ParentsArea", Scene);
        }

        [Fact]
        public void ArrivingFromProfileSelectionTheMenuIntroVoicePlaysFirst()
        {
            SB_SceneHistory.instance.AddItem("ProfileSelection");
            Load("MainMenu");
            Wait(AudioClip.CLIP_LENGTH + 0.1f);
            string said = Printed();
            Assert.True(said.IndexOf("vo_menu_intro") >= 0 && said.IndexOf("vo_menu_intro") < said.IndexOf("vo_menu_selectactivity"));

            SB_SceneHistory.instance.Reset();
            Load("MainMenu");
            Assert.DoesNotContain("vo_menu_intro", Printed());
        }

        [Fact]
        public void ANameTypedShowsWithOkWhichNamesTheProfileAndMovesOn()
        {
            Open("ProfileNaming");
            Assert.Equal("What is your name?", Text("text/title"));
            EngineLoop.Type("Al");
            EngineLoop.Step();
            EngineLoop.Step();
            Assert.Equal("Al", Text("profile_name/text_input"));
            Assert.True(Find("ok_btn").activeSelf);
            EngineLoop.Type("\b\b");
            EngineLoop.Step();
            EngineLoop.Step();
            Assert.Null(GameObject.Find("ok_btn"));

            EngineLoop.Type("Bo");
            EngineLoop.Step();
            EngineLoop.Step();
            GameObject keyboard = Find("Keyboard");
            GameObject loader = Find("ProfileNaming").transform.Find("Loader").gameObject;
            Tap("ok_btn");
            Wait(0.6f);
            Assert.Equal("Bo", SB_UserProfileManager.instance.CurrentProfile.name);
            Assert.False(keyboard.activeSelf);
            Assert.True(loader.activeSelf);
            Assert.Equal("ProfilePic", Scene);
        }

        [Fact]
        public void ProfileNamingsParentsButtonOpensTheGate()
        {
            Open("ProfileNaming");
            Tap("ui_parents_area_btn");
            Wait(0.6f);
            AnswerGate(true);
            Assert.Equal("ParentsArea", Scene);
        }

        [Fact]
        public void TheHelpSceneShowsOnePageAtATimeWithItsTitle()
        {
            Open("Help");
            Transform holder = Find("help_holder").transform;
            holder.localScale = new Vector3(0.5f, 0.5f, 1);
            Tap("next_btn");
            Wait(0.1f);
            Assert.Equal("How to play", Text("text/title"));
            Assert.Equal(1, holder.childCount);
            GameObject page = holder.GetChild(0).gameObject;
            Assert.False(page.transform.Find("panel/close_btn").gameObject.activeSelf);
            Assert.True(page.GetComponent<Help>().skipIntro);
            Assert.Equal("Slide1", page.GetComponent<Animator>().stateName);
            Assert.Equal(0.5f, page.transform.lossyScale.x);

            Tap("prev_btn");
            Wait(0.1f);
            Assert.Equal(1, holder.childCount);
            Assert.NotSame(page, holder.GetChild(0).gameObject);
        }
    }
}
