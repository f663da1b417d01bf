/*
 * Starts the game once for a test class and lets the test thread drive it. The constructor points
 * saves at a fresh temporary folder and swaps the console's output and input. It then starts a
 * thread that builds Game1, attaches a virtual SDL pad and a Driver component, and runs the game.
 * Every test call goes through On, which queues an action for Driver to run on the game's thread
 * after a drawn frame and blocks until it has a result, so reads, presses and waits all advance in
 * whole frames. The navigation helpers build on Press and Until, and Dispose drives the game to
 * its exit and deletes the folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Fortune_Cookies_In_Bed.Tests
{
    /// <summary>The virtual pad's buttons, in the order of its controller mapping.</summary>
    public enum Pad { A, B, X, Y, Back, Guide, Start, LeftStick, RightStick, LeftShoulder, RightShoulder, Up, Down, Left, Right }

    /// <summary>
    /// Runs the one Game1 of this process on its own thread, as Program does, with a virtual pad on
    /// SDL's virtual joystick, the console's message boxes on a captured output and a fed input,
    /// and saves in a temporary folder. Tests act on the game's thread, once a frame.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        /// <summary>
        /// P/Invoke into SDL2 by its Linux library name; these calls create, map, open and drive
        /// the virtual joystick.
        /// </summary>
        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport(Sdl)] static extern int SDL_JoystickDetachVirtual(int deviceIndex);
        [DllImport(Sdl)] static extern Guid SDL_JoystickGetDeviceGUID(int deviceIndex);
        [DllImport(Sdl)] static extern void SDL_JoystickGetGUIDString(Guid guid, byte[] text, int size);
        [DllImport(Sdl)] static extern int SDL_GameControllerAddMapping(string mapping);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        /// <summary>
        /// Console input for the Guide's message boxes: ReadLine blocks until a test adds a line,
        /// so the Guide's background read waits for Answer.
        /// </summary>
        sealed class Answers : TextReader
        {
            public readonly BlockingCollection<string> Lines = new BlockingCollection<string>();
            public override string ReadLine() { return Lines.Take(); }
        }

        /// <summary>Runs the tests' work at the end of each drawn frame, once a game tick.</summary>
        sealed class Driver : DrawableGameComponent
        {
            readonly GameFixture fixture;
            public Driver(GameFixture fixture) : base(fixture.Game) { this.fixture = fixture; }

            /// <summary>
            /// Records the game's State only when it differs from the last one recorded, so States
            /// lists each screen once, in order. It then runs only as many actions as were queued
            /// when the loop began; work queued while they run waits for the next frame, so each On
            /// call costs at least one frame.
            /// </summary>
            public override void Draw(GameTime gameTime)
            {
                object state = fixture.Field(fixture.Game, "State");
                if (fixture.States.Count == 0 || !fixture.States[fixture.States.Count - 1].Equals(state))
                    fixture.States.Add(state);
                for (int n = fixture.work.Count; n > 0 && fixture.work.TryTake(out Action action); n--) action();
            }
        }

        /// <summary>
        /// Filled by On on the test thread and emptied by Driver on the game's thread.
        /// </summary>
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Answers answers = new Answers();
        readonly StringWriter output = new StringWriter();
        /// <summary>
        /// A new folder for each fixture, so saves from one run never meet another's.
        /// </summary>
        readonly string dataHome = Path.Combine(Path.GetTempPath(), "fcib-tests-" + Guid.NewGuid().ToString("N"));
        readonly Thread thread;
        /// <summary>
        /// Set on the game's thread when building or running the game throws; On passes it as the
        /// inner exception of its timeout.
        /// </summary>
        Exception failure;
        IntPtr joystick;
        int deviceIndex;
        /// <summary>
        /// Length of console text already checked by Answer, so each check sees only the text
        /// written since.
        /// </summary>
        int answered;

        public Game1 Game;
        /// <summary>
        /// Appended to by Driver on the game's thread, so tests read it through On.
        /// </summary>
        public readonly List<object> States = new List<object>();
        public string SavePath { get { return Path.Combine(dataHome, "SavedGames", "Fortune_Cookies_In_Bed_Save", "Fortune_Cookies_In_Bed_Save.sav"); } }

        public GameFixture()
        {
            // Must be set before the game opens its storage container, which builds its folder
            // from the local application data path.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            Console.SetOut(output);
            Console.SetIn(answers);
            // Released once the game is built and about to run, or when building it failed, so the
            // constructor does not wait for a game that will never start.
            ManualResetEventSlim started = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                try
                {
                    Game = new Game1();
                    // One update for each drawn frame, however busy the machine, so a press held
                    // for some frames is seen by as many updates.
                    Game.IsFixedTimeStep = false;
                    // Attached on the game's thread before Run, where later Unplug and PlugIn
                    // calls also run.
                    AttachPad();
                    Game.Components.Add(new Driver(this));
                    started.Set();
                    Game.Run();
                }
                catch (Exception e) { failure = e; started.Set(); }
            });
            thread.Start();
            started.Wait();
            // Waits up to 3000 frames for the title; if the thread failed, the first On times out
            // after 60 seconds and carries failure.
            Until(() => State == "Title", 3000);
        }

        void AttachPad()
        {
            // Six axes and fifteen buttons, matching a0 to a5 and b0 to b14 in the mapping below,
            // so each Pad value is the SDL button number it presses.
            deviceIndex = SDL_JoystickAttachVirtual(2, 6, 15, 0);
            byte[] guid = new byte[33];
            // The GUID is written as 32 hex characters plus a terminating zero, and those 32
            // characters start the SDL mapping line.
            SDL_JoystickGetGUIDString(SDL_JoystickGetDeviceGUID(deviceIndex), guid, guid.Length);
            SDL_GameControllerAddMapping(Encoding.ASCII.GetString(guid, 0, 32) + ",Virtual,a:b0,b:b1,x:b2,y:b3,back:b4,guide:b5,start:b6,leftstick:b7,rightstick:b8,leftshoulder:b9,rightshoulder:b10,dpup:b11,dpdown:b12,dpleft:b13,dpright:b14,leftx:a0,lefty:a1,rightx:a2,righty:a3,lefttrigger:a4,righttrigger:a5,");
            joystick = SDL_JoystickOpen(deviceIndex);
        }

        public void Unplug() { On(() => SDL_JoystickDetachVirtual(deviceIndex)); }

        /// <summary>
        /// Reattaching opens a new virtual device and replaces both deviceIndex and joystick.
        /// </summary>
        public void PlugIn() { On(() => { AttachPad(); return 0; }); }

        /// <summary>Runs f on the game's thread at the end of the next drawn frame.</summary>
        public T On<T>(Func<T> f)
        {
            // With this option SetResult does not run the task's continuations inline on the
            // game's thread; an exception from f reaches the test thread through Result, wrapped
            // in an AggregateException.
            TaskCompletionSource<T> done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            work.Add(() => { try { done.SetResult(f()); } catch (Exception e) { done.SetException(e); } });
            if (!done.Task.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("The game stopped drawing.", failure);
            return done.Task.Result;
        }

        public void Until(Func<bool> condition, int frames = 900)
        {
            // Checks the condition once a frame on the game's thread, for up to frames frames (900
            // by default); on failure the message names the state at that moment.
            for (int i = 0; i < frames; i++)
                if (On(condition)) return;
            Assert.Fail("Not reached in " + frames + " frames; the game is in " + On(() => State));
        }

        public void Frames(int count) { for (int i = 0; i < count; i++) On(() => 0); }

        /// <summary>
        /// Holds the button down for frames frames, then up for three more, so the game sees both
        /// the press and the release before the next call.
        /// </summary>
        public void Press(Pad button, int frames = 3)
        {
            On(() => SDL_JoystickSetVirtualButton(joystick, (int)button, 1));
            Frames(frames);
            On(() => SDL_JoystickSetVirtualButton(joystick, (int)button, 0));
            Frames(3);
        }

        /// <summary>
        /// Pushes the left stick's x axis (a0 in the mapping) to x for three frames, then centres
        /// it; -32768 and 32767 are the two ends of its range.
        /// </summary>
        public void Tilt(short x)
        {
            On(() => SDL_JoystickSetVirtualAxis(joystick, 0, x));
            Frames(3);
            On(() => SDL_JoystickSetVirtualAxis(joystick, 0, 0));
            Frames(3);
        }

        /// <summary>A field or property of Game1 by a dotted path, such as "Reveal.Stage"; read on the game's thread only.</summary>
        public object Get(string path)
        {
            // Each dotted name is read as a field, else as a property; for example "Reveal.Stage"
            // reads Game.Reveal, then its Stage.
            object value = Game;
            foreach (string name in path.Split('.')) value = Field(value, name);
            return value;
        }

        public T Get<T>(string path) { return On(() => (T)Get(path)); }

        public void Set(string path, object value)
        {
            // Only the last name must be a field. For example, "MIROVIA.Image" finds Game.MIROVIA
            // on the game's thread and sets its Image; with no dot, dot is -1 and the whole path
            // names a field of Game.
            int dot = path.LastIndexOf('.');
            On(() =>
            {
                object owner = dot < 0 ? Game : Get(path.Substring(0, dot));
                owner.GetType().GetField(path.Substring(dot + 1), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(owner, value);
                return 0;
            });
        }

        object Field(object owner, string name)
        {
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            FieldInfo field = owner.GetType().GetField(name, all);
            return field != null ? field.GetValue(owner) : owner.GetType().GetProperty(name, all).GetValue(owner);
        }

        /// <summary>
        /// State and Idle read without On, so call them only on the game's thread, as inside an
        /// Until condition.
        /// </summary>
        public string State { get { return Get("State").ToString(); } }

        /// <summary>
        /// True when no fade is running or pending, no save is requested and no error is showing.
        /// </summary>
        public bool Idle { get { return (int)Get("Fade") == 0 && (int)Get("Fade_Target") == 0 && (int)Get("SaveGameRequested") == 0 && !(bool)Get("Error.Show"); } }

        public string ConsoleText() { lock (Console.Out) return output.ToString(); }

        /// <summary>Waits for the message box, checks what it says, and answers it as typed on the console.</summary>
        public void Answer(string expected, string answer)
        {
            // Waits for the box first, so its text is already on the console.
            Until(() => Guide.IsVisible);
            string text = ConsoleText();
            // Searches only the text written since the last answer, so an earlier box's words
            // cannot match.
            Assert.Contains(expected, text.Substring(answered));
            answered = text.Length;
            // Unblocks the Guide's background ReadLine; "1" picks the first button.
            answers.Lines.Add(answer);
            Until(() => !Guide.IsVisible && !(bool)Get("Error.Show"));
        }

        /// <summary>From wherever the game is, goes to the title screen's menu with the save loaded.</summary>
        public void ToMenu()
        {
            // Quits a running round through its quit box, presses B up to five times, 20 frames
            // apart, until the title shows, then leaves the press-start screen and waits for the
            // save to load.
            Until(() => Idle);
            if (On(() => State) == "Play")
            {
                Press(Pad.Back);
                Answer("QUIT GAME?", "2");
            }
            for (int i = 0; i < 5 && On(() => State != "Title"); i++)
            {
                Press(Pad.B);
                Frames(20);
            }
            Until(() => State == "Title" && Idle);
            if (Get<bool>("Press_Start"))
            {
                Press(Pad.Start);
                Until(() => (bool)Get("DataLoaded") && Idle);
            }
        }

        public void ToPressStart()
        {
            ToMenu();
            Press(Pad.Back);
            Until(() => (bool)Get("Press_Start") && Idle);
        }

        public void ToPlay()
        {
            ToMenu();
            Press(Pad.A);
            Until(() => State == "Play" && Idle);
        }

        /// <summary>Back on the press-start screen ends the game, which is how the run ends.</summary>
        public void Dispose()
        {
            try
            {
                // Skipped when the game has already failed or ended.
                if (failure == null && thread.IsAlive)
                {
                    ToPressStart();
                    // Back is pressed and never released, since the game exits from this screen;
                    // Join then waits up to 30 seconds.
                    On(() => SDL_JoystickSetVirtualButton(joystick, (int)Pad.Back, 1));
                    if (!thread.Join(TimeSpan.FromSeconds(30))) throw new TimeoutException("Back on the press-start screen did not exit the game.");
                }
            }
            finally
            {
                // Removes the temporary saves even when the exit failed.
                if (Directory.Exists(dataHome)) Directory.Delete(dataHome, true);
            }
        }
    }
}
