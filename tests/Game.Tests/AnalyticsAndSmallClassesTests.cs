/*
 * Checks the analytics wrapper through the lines it prints with a "[flurry]" prefix. Opening Title
 * starts a session, popups and buttons log events, and quitting ends the session. PLATFORM_ID
 * picks which key the session reports, and nothing is printed offline or without a store. The
 * other tests pin down small classes: the text and equality of web view insets and layout, the
 * fields of level data, the bounds a carousel data item reports, and the monster's pause of its
 * Animator.
 */
using System.Collections.Generic;
using System.Reflection;
using Player;
using UnityEngine;
using ValnoNor;
using ValnoNor.Base;
using Xunit;

namespace Game.Tests
{
    public class AnalyticsAndSmallClassesTests : GameTest
    {
        [Fact]
        public void FlurryOpensWithTheStoresKeyLogsEventsAndSendsNothingOffline()
        {
            // The static flag is cleared through reflection so that opening Title starts a session
            // again, even when an earlier test in the same run already started one.
            typeof(SB_BaseScene).GetField("_analyticsStarted", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            Open("Title");
            Assert.Contains("[flurry] session started with YOUR_FLURRY_ANDROID_GOOGLE_API_KEY", Printed());
            Tap("YorkshireTeaButton");
            Assert.Contains("[flurry] event PopupShown_FactTree", Printed());
            EngineLoop.Quit();
            Assert.Contains("[flurry] session ended", Printed());

            // PLATFORM_ID 2 selects the other store's key. The calls below also show the printed
            // forms: a timed event adds "timed" after its name, and parameters print as
            // {key=value}.
            SB_Globals.PLATFORM_ID = 2;
            SB_Flurry.StartSession();
            SB_Flurry.logEvent("timed", true);
            SB_Flurry.logEvent("level", new Dictionary<string, string> { { "stage", "2" } });
            SB_Flurry.endTimedEvent("timed");
            SB_Flurry.endTimedEvent("level", new Dictionary<string, string> { { "stage", "2" } });
            string sent = Printed();
            Assert.Contains("[flurry] session started with YOUR_FLURRY_ANDROID_AMAZON_API_KEY", sent);
            Assert.Contains("[flurry] event timed timed", sent);
            Assert.Contains("[flurry] event level {stage=2}", sent);
            Assert.Contains("[flurry] end timed", sent);
            Assert.Contains("[flurry] end level {stage=2}", sent);

            // Each call here runs either with no network or with PLATFORM_ID -1, and none of them
            // may print a line.
            Application.internetReachability = NetworkReachability.NotReachable;
            SB_Flurry.StartSession();
            SB_Flurry.logEvent("offline");
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            SB_Globals.PLATFORM_ID = -1;
            SB_Flurry.logEvent("no store");
            SB_Flurry.endSession();
            Assert.DoesNotContain("[flurry]", Printed());
        }

        [Fact]
        public void TheGamesButtonEventsArriveThroughFlurry()
        {
            PlayLevel(1);
            // The printed text from loading the level is read away here, so the next check sees
            // only what the pause tap logged.
            Printed();
            Tap("ui_pause_btn");
            Assert.Contains("[flurry] event pause {view=MainGame}", Printed());
        }

        [Fact]
        public void WebViewInsetsTurnPercentagesIntoScreenPoints()
        {
            // With the last argument true, the four values are percentages turned into points of
            // the test screen. With false they are kept as given, as the plain ToString below
            // shows.
            UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(10, 10, 20, 20, true);
            Assert.Equal("t: 76, l: 102, b: 614, r: 819", insets.ToString());
            // Insets built from the same arguments compare equal and hash alike. The percentage
            // flag alone makes them differ, and comparing with null gives false.
            Assert.True(insets == new UniWebViewEdgeInsets(10, 10, 20, 20, true));
            Assert.Equal(insets.GetHashCode(), new UniWebViewEdgeInsets(10, 10, 20, 20, true).GetHashCode());
            Assert.True(insets != new UniWebViewEdgeInsets(10, 10, 20, 20, false));
            Assert.False(insets == null);
            Assert.Equal("t: 10, l: 10, b: 20, r: 20", new UniWebViewEdgeInsets(10, 10, 20, 20, false).ToString());
            Assert.Equal("w: 300, h: 200, pH: 0.5, pX: 0.25, pY: 0.75", new UniWebViewLayout(300, 200, 0.5f, 0.25f, 0.75f).ToString());
        }

        [Fact]
        public void LevelDataCarouselDataBoundsAndTheMonsterSpritesPause()
        {
            // The constructor order is tree types, total distance, then the three sticker targets.
            LevelDataVO level = new LevelDataVO(2, 45f, 9, 17, 25);
            Assert.Equal(2, level.treeTypes);
            Assert.Equal(45f, level.totalDist);
            Assert.Equal(new[] { 9, 17, 25 }, new[] { level.sticker1Target, level.sticker2Target, level.sticker3Target });
            Assert.Contains("sticker2Target: 17", level.ToString());

            GameObject plain = new GameObject("plain");
            SB_CarouselDataItem data = plain.AddComponent<SB_CarouselDataItem>();
            // With no sprite the item reports a 100 × 100 × 1 box. A tk2dSprite scaled by 2 makes
            // it 64 × 2 = 128 wide. An inner sprite set as item is measured instead, at 64.
            // SetBounds overrides both.
            Assert.Equal(new Vector3(100, 100, 1), data.GetBounds().size);
            plain.AddComponent<tk2dSprite>().scale = new Vector3(2, 2, 1);
            Assert.Equal(128f, data.GetBounds().size.x);
            data.item = Build.Sprite("inner", null, "inner");
            Assert.Equal(64f, data.GetBounds().size.x);
            data.SetBounds(new Bounds(Vector3.zero, new Vector3(10, 10, 0)));
            Assert.Equal(10f, data.GetBounds().size.x);

            PlayLevel(1);
            GruffaloSprite monster = Find<GruffaloSprite>("Game/Gruffalo");
            Animator animator = monster.GetComponent<Animator>();
            // Pausing sets the Animator's speed to 0, and unpausing puts it back to 1.
            monster.Pause(true);
            Assert.Equal(0f, animator.speed);
            monster.Pause(false);
            Assert.Equal(1f, animator.speed);
        }
    }
}
