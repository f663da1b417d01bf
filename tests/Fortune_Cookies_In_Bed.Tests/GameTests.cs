/*
 * Plays the game through the fixture's virtual pad and checks the results in its fields, its save
 * file and the console's message boxes. All tests share the one GameFixture and run one at a time,
 * so each starts by bringing the game to a known screen with ToMenu, ToPlay or ToPressStart. Tests
 * that change the found fortunes set them back with Unlock(0). Fortunes are indexed 0 to 201, and
 * Enter casts each code number to Pad, so 0 to 3 press A, B, X and Y. The save file is read and
 * written directly as XML of Game1.SaveGameData at the fixture's SavePath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fortune_Cookies_In_Bed.Tests
{
    /// <summary>
    /// Each feature, played on the virtual pad through the one running Game1, then the rules they rest on.
    /// </summary>
    public class GameTests : IClassFixture<GameFixture>
    {
        readonly GameFixture game;

        public GameTests(GameFixture game) { this.game = game; }

        bool[] Unlocked { get { return game.Get<bool[]>("Unlocked"); } }

        void Unlock(int count)
        {
            // Changes the game's own array in place, on its thread; for example, Unlock(15) sets
            // indices 0 to 14 and clears the rest.
            game.On(() => { bool[] unlocked = (bool[])game.Get("Unlocked"); for (int i = 0; i < unlocked.Length; i++) unlocked[i] = i < count; return 0; });
        }

        int[] Code(int fortune) { return game.On(() => ((List<combo>)game.Get("Combo"))[fortune].Button.ToArray()); }

        /// <summary>Every fortune's code, written as "a,b,c,d".</summary>
        List<string> Codes() { return game.On(() => ((List<combo>)game.Get("Combo")).Select(c => string.Join(",", c.Button)).ToList()); }

        void Enter(int[] code)
        {
            foreach (int button in code) game.Press((Pad)button);
            // Each press has already waited through its release; the entry counts as complete once
            // the fourth button's Counter reaches its Counter_Max.
            game.Until(() => { button last = ((List<button>)game.Get("Button"))[3]; return last.Counter == last.Counter_Max; });
        }

        bool[] Saved()
        {
            // Read from disk on the test thread, so it shows what the game last wrote, not what it
            // holds in memory.
            using (FileStream file = File.OpenRead(game.SavePath))
                return ((Game1.SaveGameData)new XmlSerializer(typeof(Game1.SaveGameData)).Deserialize(file)).Unlocked;
        }

        void Save(bool[] unlocked)
        {
            // A save that sets only Unlocked, in the format the game deserializes.
            using (FileStream file = File.Create(game.SavePath))
                new XmlSerializer(typeof(Game1.SaveGameData)).Serialize(file, new Game1.SaveGameData { Unlocked = unlocked });
        }

        [Fact]
        public void Start_LoadsEveryCodeThenSplashThenTitleWithRotatingAdvert()
        {
            // Driver records each state once, so the first three give the start-up order; all 202
            // codes must differ.
            Assert.Equal(new[] { "Load", "Splash", "Title" }, game.On(() => game.States.Take(3).Select(s => s.ToString()).ToList()));
            Assert.Equal(202, Codes().Distinct().Count());

            game.ToMenu();
            int advert = game.Get<int>("Add.Number");
            // The advert number steps mod 4 within 300 frames, for example from 3 to 0.
            game.Until(() => (int)game.Get("Add.Number") == (advert + 1) % 4, 300);
        }

        [Fact]
        public void PressStart_CreatesMissingSave_LoadsExistingOne_BackReturns()
        {
            game.ToPressStart();
            // With no save present, Start writes one of 202 cleared flags and records pad 0 as
            // Primary_Pad.
            File.Delete(game.SavePath);
            game.Press(Pad.Start);
            game.Until(() => (bool)game.Get("DataLoaded") && game.Idle);
            Assert.Equal(0, game.Get<int>("Primary_Pad"));
            Assert.Equal(new bool[202], Saved());

            game.Press(Pad.Back);
            game.Until(() => (bool)game.Get("Press_Start"));
            // A save with only fortune 7 found must load back unchanged.
            bool[] saved = new bool[202];
            saved[7] = true;
            Save(saved);
            game.Press(Pad.Start);
            game.Until(() => (bool)game.Get("DataLoaded") && game.Idle);
            Assert.Equal(saved, Unlocked);
        }

        [Fact]
        public void SaveErrors_CorruptSaveReturnsToPressStart_AFailedSaveIsReported()
        {
            game.ToPressStart();
            // A save file holding text that is not a save raises the Save Corrupt box; answering
            // it sends the game back to press start with no data loaded.
            File.WriteAllText(game.SavePath, "not a save");
            game.Press(Pad.Start);
            game.Answer("Save Corrupt", "1");
            game.Until(() => (bool)game.Get("Press_Start") && game.State == "Title" && game.Idle);
            Assert.False(game.Get<bool>("DataLoaded"));
            File.Delete(game.SavePath);

            game.ToPlay();
            Unlock(0);
            File.Delete(game.SavePath);
            // A folder at the save's path makes the write fail, so the game reports Save Failed
            // but keeps the fortune unlocked in memory; the finally block removes the folder so
            // later saves work.
            Directory.CreateDirectory(game.SavePath);
            try
            {
                Enter(Code(42));
                game.Press(Pad.A);
                game.Until(() => (bool)game.Get("Unlock.Active"), 600);
                game.Answer("Save Failed", "1");
            }
            finally { Directory.Delete(game.SavePath); }
            Assert.Equal("Play", game.State);
            Assert.True(Unlocked[42]);
            Unlock(0);
        }

        [Fact]
        public void Music_BSilencesTheMusicCategoryAndBringsItBack()
        {
            game.ToMenu();
            // Element 0 of the private _volume array of the audio category held in Volume, read by
            // reflection on the game's thread.
            Func<float> volume = () => game.On(() => ((float[])typeof(AudioCategory).GetField("_volume", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(game.Get("Volume")))[0]);
            game.Press(Pad.B);
            Assert.False(game.Get<bool>("Music_Is_On"));
            Assert.Equal(0f, volume());
            game.Press(Pad.B);
            Assert.True(game.Get<bool>("Music_Is_On"));
            Assert.Equal(1f, volume());
        }

        [Fact]
        public void Play_FoundCode_RevealsUnlocksOnlyItsFortuneSaves_EndingsWrap_ANewRound()
        {
            game.ToPlay();
            Unlock(0);
            // Fortune 42's code opens its reveal on scroll 42 without failing.
            Enter(Code(42));
            Assert.True(game.Get<bool>("Reveal.Active"));
            Assert.False(game.Get<bool>("Reveal.Failed"));
            Assert.Equal(42, game.Get<int>("Reveal.Scroll"));
            game.Until(() => ((System.Collections.IList)game.Get("Star")).Count > 0);

            game.Press(Pad.A);
            // A moves the reveal on; stage 5 comes with the unlock, which ends with only this
            // fortune set, both in memory and on disk.
            game.Until(() => (int)game.Get("Reveal.Stage") == 5, 600);
            Assert.True(game.Get<bool>("Unlock.Active"));
            game.Until(() => !(bool)game.Get("Unlock.Active") && game.Idle, 600);
            bool[] expected = new bool[202];
            expected[42] = true;
            Assert.Equal(expected, Unlocked);
            Assert.Equal(expected, Saved());

            // There are four endings, 0 to 3: Right from 3 wraps to 0, and Left from 0 wraps back
            // to 3.
            game.Set("Ending", 3);
            game.Press(Pad.Right);
            Assert.Equal(0, game.Get<int>("Ending"));
            game.Press(Pad.Left);
            Assert.Equal(3, game.Get<int>("Ending"));

            game.Press(Pad.A);
            // A starts a new round with an empty entry.
            game.Until(() => game.Idle && !(bool)game.Get("Reveal.Active") && (int)game.Get("My_Combo.Number") == 0);
            Assert.Equal("Play", game.State);
        }

        [Fact]
        public void Play_CodeInNoCombo_FailsWithTheGong_AClearsTheEntry()
        {
            game.ToPlay();
            HashSet<string> codes = Codes().ToHashSet();
            // Builds every four-button code of values 0 to 3 in base-4 order, so n = 27 gives
            // 0,1,2,3. There are 256 such codes and only 202 fortunes, so at least one is free.
            int[] missing = Enumerable.Range(0, 256).Select(n => new[] { n / 64, n / 16 % 4, n / 4 % 4, n % 4 }).First(c => !codes.Contains(string.Join(",", c)));
            bool[] before = Unlocked;
            Enter(missing);
            Assert.True(game.Get<bool>("Reveal.Failed"));

            // A pauses the music for the failure, and stage 2 waits for a second A, which clears
            // the entry and resumes the music; nothing gets unlocked.
            game.Press(Pad.A);
            Assert.True(game.Get<Cue>("Music").IsPaused);
            game.Until(() => (int)game.Get("Reveal.Stage") == 2);
            game.Press(Pad.A);
            Assert.Equal(0, game.Get<int>("My_Combo.Number"));
            Assert.False(game.Get<Cue>("Music").IsPaused);
            game.Until(() => !(bool)game.Get("Reveal.Active"));
            Assert.Equal(before, Unlocked);
        }

        [Fact]
        public void TrialLimit_EntryStopsAt15Fortunes_AAsksForALiveProfile()
        {
            game.ToPlay();
            // With 14 fortunes found, A is taken as the first button of an entry.
            Unlock(14);
            game.Press(Pad.A);
            Assert.Equal(1, game.Get<int>("My_Combo.Number"));

            // With 15 found, A opens the message for player 1 instead, and the entry stays at one
            // button.
            Unlock(15);
            game.Press(Pad.A);
            game.Answer("MESSAGE FOR PLAYER 1", "1");
            Assert.Equal(1, game.Get<int>("My_Combo.Number"));
            Assert.Equal(15, game.Get<int>("Number_Unlocked"));
            Unlock(0);
        }

        [Fact]
        public void Pause_StartPausesMusicAndShowsTheVideo_AToggleItsVolume_StartOrBResumes()
        {
            game.ToPlay();
            // Runs twice: once resuming with Start, once with B.
            foreach (Pad resume in new[] { Pad.Start, Pad.B })
            {
                game.Press(Pad.Start);
                Assert.True(game.Get<bool>("Pause"));
                Assert.True(game.Get<Cue>("Music").IsPaused);
                // While paused the video plays and gives a frame, and each A toggles its volume
                // between 0 and 1.
                Assert.Equal("Playing", game.Get<object>("player.State").ToString());
                Assert.NotNull(game.Get<object>("videoTexture"));
                game.Press(Pad.A);
                Assert.Equal(0f, game.Get<float>("player.Volume"));
                game.Press(Pad.A);
                Assert.Equal(1f, game.Get<float>("player.Volume"));

                game.Press(resume);
                Assert.False(game.Get<bool>("Pause"));
                Assert.False(game.Get<Cue>("Music").IsPaused);
                // Resuming stops the video, and the music plays again.
                Assert.Equal("Stopped", game.Get<object>("player.State").ToString());
            }
        }

        [Fact]
        public void Quit_GuidePausesPlay_KeepPlayingResumes_ReturnFadesToTitle()
        {
            game.ToPlay();
            game.Press(Pad.Back);
            game.Until(() => Guide.IsVisible);
            Assert.True(game.Get<bool>("Pause"));
            // The box lists its buttons by number: 1 keeps playing and lifts the pause, while 2
            // returns to the title.
            game.Answer("2. Return To Title Screen", "1");
            game.Frames(30);
            Assert.Equal("Play", game.State);
            Assert.False(game.Get<bool>("Pause"));

            game.Press(Pad.Back);
            game.Answer("QUIT GAME?", "2");
            game.Until(() => game.State == "Title" && game.Idle);
        }

        [Fact]
        public void PadDisconnectedInPlay_ShowsItsMessage()
        {
            game.ToPlay();
            game.Unplug();
            game.Until(() => Guide.IsVisible);
            // The pad is back before the box is answered, and ten frames later no box is showing.
            game.PlugIn();
            game.Answer("GAMEPAD 1 DISCONNECTED", "1");
            game.Frames(10);
            Assert.False(Guide.IsVisible);
        }

        [Fact]
        public void MyFortunes_ListWraps_OpensOne_EndingChangesOnlyOnAFoundOne()
        {
            game.ToMenu();
            Unlock(1);
            game.Press(Pad.X);
            game.Until(() => game.State == "My_Fortunes" && game.Idle);
            // With Unlock(1) only fortune 0 is found. Up from entry 0 wraps to 201, a fortune not
            // found, and there Ending is 3 after Right.
            game.Press(Pad.Up);
            Assert.Equal(201, game.Get<int>("Selected"));
            game.Press(Pad.A);
            Assert.True(game.Get<bool>("View_Scroll"));
            game.Press(Pad.Right);
            Assert.Equal(3, game.Get<int>("Ending"));
            game.Press(Pad.Start);
            Assert.False(game.Get<bool>("View_Scroll"));

            // Down wraps back to 0, the one found fortune, where Right wraps Ending from 3 to 0
            // and Left brings it back to 3.
            game.Press(Pad.Down);
            Assert.Equal(0, game.Get<int>("Selected"));
            game.Press(Pad.A);
            game.Press(Pad.Right);
            Assert.Equal(0, game.Get<int>("Ending"));
            game.Press(Pad.Left);
            Assert.Equal(3, game.Get<int>("Ending"));

            game.Press(Pad.B);
            game.Until(() => game.State == "Title" && game.Idle);
            Unlock(0);
        }

        [Fact]
        public void BluefinchStudio_SlidesOneCoverByPadAndStick_Wraps_ZoomsAndCloses()
        {
            game.ToMenu();
            game.Press(Pad.Y);
            game.Until(() => game.State == "ZoomScroll" && game.Idle);
            // Waits up to 60 frames for the slide to end on the given cover.
            Action<int> slidTo = image => game.Until(() => (int)game.Get("MIROVIA.Move_Duration") == 0 && (int)game.Get("MIROVIA.Image") == image, 60);
            // Starts on cover 19; each pad press or full stick tilt slides by one cover.
            Assert.Equal(19, game.Get<int>("MIROVIA.Image"));
            game.Press(Pad.Right);
            slidTo(20);
            game.Tilt(-32768);
            slidTo(19);
            game.Tilt(32767);
            slidTo(20);
            // Covers run from 0 to 37: Right from 37 wraps to 0, and Left wraps back.
            game.Set("MIROVIA.Image", 37);
            game.Press(Pad.Right);
            slidTo(0);
            game.Press(Pad.Left);
            slidTo(37);

            game.Press(Pad.A);
            Assert.True(game.Get<bool>("MIROVIA.Is_Zoomed"));
            // While zoomed, Right does not slide; B unzooms, and the zoom timer runs down to 0
            // before Back leaves.
            game.Press(Pad.Right);
            Assert.Equal(37, game.Get<int>("MIROVIA.Image"));
            game.Press(Pad.B);
            Assert.False(game.Get<bool>("MIROVIA.Is_Zoomed"));
            game.Until(() => (float)game.Get("MIROVIA.Zoom_Timer") == 0f);
            game.Press(Pad.Back);
            game.Until(() => game.State == "Title" && game.Idle);
        }

        [Fact]
        public void TrialModeEnding_ResetsTheMenuOnce()
        {
            game.ToMenu();
            game.Set("Menu_Selection", 2);
            try
            {
                // Leaving trial mode resets the menu selection to 0 within two frames, and only
                // once: a selection set afterwards stays.
                game.On(() => Guide.IsTrialMode = false);
                game.Frames(2);
                Assert.Equal(0, game.Get<int>("Menu_Selection"));
                game.Set("Menu_Selection", 2);
                game.Frames(2);
                Assert.Equal(2, game.Get<int>("Menu_Selection"));
            }
            finally
            {
                // Trial mode is restored so the other tests keep the trial limit.
                game.On(() => Guide.IsTrialMode = true);
            }
        }
    }
}
