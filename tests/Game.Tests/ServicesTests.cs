using UnityEngine;
using ValnoNor.Component;
using ValnoNor.Data;
using ValnoNor.Games.Common.UI;
using ValnoNor.Games.Common.VO;
using ValnoNor.Sound;
using ValnoNor.User;
using ValnoNor.Utils;
using Xunit;

namespace Game.Tests
{
    public class ServicesTests : GameTest
    {
        [Fact]
        public void AProfileSavedIsFoundAgainInTheNextRunWithItsHighscoreAsText()
        {
            SB_ProfileVO profile = SB_UserProfileManager.instance.GetProfileVO(1);
            Assert.Equal(new[] { 0, 1, 2 }, System.Array.ConvertAll(profile.gameData, g => g.id));
            GameDataVO level = profile.gameData[1];
            level.skillLevel = 2;
            level.hasBeenPlayed = true;
            level.userContent = new KeyValueObject();
            level.userContent.SetKeyValue("highscore", 21);
            SB_UserProfileManager.instance.SaveProfileData(profile);

            EngineLoop.Reset();
            GameDataVO loaded = SB_UserProfileManager.instance.GetProfileVO(1).gameData[1];
            Assert.Equal(2, loaded.skillLevel);
            Assert.True(loaded.hasBeenPlayed);
            Assert.Equal("21", loaded.userContent.GetValue("highscore"));
            Assert.Null(SB_UserProfileManager.instance.GetProfileVO(1).gameData[0].userContent);
        }

        [Fact]
        public void QueuedVoicesPlayInTurnAndAClearedQueuePlaysNoMore()
        {
            SB_SoundManager sound = SB_SoundManager.instance;
            sound.PlayVoiceQueued("one");
            sound.PlayVoiceQueued("two");
            sound.PlayVoiceQueued("three");
            sound.PlayVoiceIfNotPlaying("skipped");
            Assert.Contains("one", Printed());

            Wait(AudioClip.CLIP_LENGTH + 0.1f);
            string second = Printed();
            Assert.Contains("two", second);
            Assert.DoesNotContain("three", second);

            sound.ClearVOQueue();
            Wait(AudioClip.CLIP_LENGTH * 2);
            Assert.False(sound.VoicePlaying());
            Assert.DoesNotContain("three", Printed());
        }

        [Fact]
        public void AConfigNodeIsFoundByItsId()
        {
            Assert.Equal("How to play", SB_Utils.GetNodeValueFromConfigXML("config/buttons/button", "help", "id"));
            Assert.Equal("Loading...", SB_Utils.GetNodeValueFromConfigXML("config/copy/loading/text", "wait", "id"));
            Assert.Equal(string.Empty, SB_Utils.GetNodeValueFromConfigXML("config/buttons/button", "none", "id"));
        }

        [Fact]
        public void AFadeEndsAtItsEndValue()
        {
            GameObject logo = new GameObject("logo");
            tk2dSprite sprite = logo.AddComponent<tk2dSprite>();
            logo.AddComponent<SB_FadeOut>().FadeFrom(1f, 0f, 0.5f);
            Wait(0.25f);
            Assert.InRange(sprite.color.a, 0.4f, 0.6f);
            Wait(0.5f);
            Assert.Equal(0f, sprite.color.a);
        }

        [Fact]
        public void ATimerFiresOnceWhenItRunsOut()
        {
            SB_Timer timer = new GameObject("timer").AddComponent<SB_Timer>();
            int fired = 0;
            timer.OnClockFinished += (view, state) => fired++;
            EngineLoop.Step();
            timer.StartTimer(2f);
            Wait(1.9f);
            Assert.Equal(0, fired);
            Wait(3f);
            Assert.Equal(1, fired);
        }
    }
}
