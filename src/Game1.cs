/*
 * Runs a console game in which the player enters four-button codes on the gamepad. One of 202
 * codes built at load unlocks the matching fortune scroll, and unlocked scrolls are kept in an XML
 * save file on a storage device. Update runs at most one screen handler per frame, chosen by
 * State, and only while no message box, Guide overlay, pending save or screen fade is active. Draw
 * renders the same State, then status bars, then the sliding door overlay. Screen changes go
 * through FadeTo; FadeScreen, called from Draw, swaps State and runs that screen's Init once the
 * doors close. After Start, Check_Profile drives the multi-frame storage selection and load, and
 * message boxes are queued by Error_Call and resolved by Error_Show.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

namespace Fortune_Cookies_In_Bed
{
    /// <summary>
    /// Owns every screen, asset, input latch and the save data; all of them live in fields that the
    /// per-screen Nav and Draw methods read and write from frame to frame.
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Refreshed from GamePad.GetState at the top of each handler before any use.
        /// </summary>
        GamePadState Control;
        /// <summary>
        /// The State that FadeScreen switches to once the doors have fully closed.
        /// </summary>
        state TargetState;
        SpriteFont Font;
        SpriteFont Font2;
        /// <summary>
        /// Set once LoadData has read or created the save; menu input and the menu drawing both
        /// wait on it.
        /// </summary>
        bool DataLoaded;
        StorageDevice Storage_Device;
        StorageContainer Storage_Container;
        /// <summary>
        /// Async handles kept across frames: LoadData polls Selector_Result each frame, and its
        /// error path checks whether Container_Result was ever set to choose its message.
        /// </summary>
        IAsyncResult Selector_Result;
        IAsyncResult Container_Result;
        /// <summary>
        /// True once the storage selector has been opened, so later LoadData calls poll it instead
        /// of opening it again.
        /// </summary>
        bool StorageDeviceSelected;
        /// <summary>
        /// Frame countdown for a pending save. Update runs SaveData when it reaches 1 and then
        /// drops it to 0; while it is nonzero, handlers and fades are held and SAVING is drawn.
        /// Example: 5 gives four idle frames and the save on the fifth.
        /// </summary>
        int SaveGameRequested;
        /// <summary>
        /// The XACT "Music" category; the music toggle sets its volume to 0 or 1, so the cue keeps
        /// playing at volume 0 rather than stopping.
        /// </summary>
        AudioCategory Volume;
        AudioEngine MyAudioEngine;
        WaveBank MyWaveBank;
        SoundBank MySoundBank;
        /// <summary>
        /// Current music cue; Init_Title swaps in a new cue from the sound bank when this one is
        /// not playing.
        /// </summary>
        Cue Music;
        Texture2D image_title;
        Texture2D image_box;
        Texture2D image_mirovia_bar;
        Texture2D image_mirovia_back;
        Texture2D image_mirovia_arrow;
        Texture2D image_mirovia_controls;
        Texture2D image_mirovia_logo;
        Texture2D image_mirovia_coin;
        Texture2D image_control_a;
        Texture2D image_control_b;
        Texture2D image_control_x;
        Texture2D image_control_y;
        Texture2D image_control_back;
        Texture2D image_menu_pointer;
        /// <summary>
        /// Last video frame fetched while paused; GetTexture is only called while the player is not
        /// stopped, so the last frame stays here.
        /// </summary>
        Texture2D videoTexture;
        Texture2D image_volume0;
        Texture2D image_volume1;
        Texture2D image_video_title;
        Texture2D image_upsell;
        /// <summary>
        /// Edge latches, one per button: a handler clears its latch when the button reads released
        /// and sets it when it acts on a press, so a held button acts only once.
        /// </summary>
        bool Back_Pressed;
        bool Start_Pressed;
        bool A_Pressed;
        bool B_Pressed;
        bool X_Pressed;
        bool Y_Pressed;
        bool Move_Pressed;
        /// <summary>
        /// Set once Check_Trial_Mode sees the game leave trial mode, so its menu reset runs a
        /// single time.
        /// </summary>
        bool I_Bought_The_Game;
        /// <summary>
        /// Pause freezes play updates and shows the video; Guide_Paused marks a pause caused by the
        /// Guide overlay, which Update lifts by itself when the overlay closes and for which
        /// Play_Draw draws nothing.
        /// </summary>
        bool Pause;
        bool Guide_Paused;
        /// <summary>
        /// Index 0 to 3 of the pad that pressed Start; all later input, profile checks, storage
        /// calls and message boxes use this pad.
        /// </summary>
        int Primary_Pad;
        int Secondary_Pad;
        /// <summary>
        /// Door position, from 0 (open) to Fade_Speed (closed); Fade_Target is Fade_Speed while
        /// closing and 0 while opening or idle.
        /// </summary>
        int Fade;
        int Fade_Target;
        int Splash_Counter;
        int Menu_Selection;
        int Pause_Counter;
        /// <summary>
        /// Phase fed to Math.Sin for bobbing and pulsing; it rises 0.1 per frame and wraps at 360.
        /// </summary>
        float Pulse;
        /// <summary>
        /// Coin spin angle in degrees, advanced one degree per frame on the splash and carousel
        /// screens.
        /// </summary>
        float Coin;
        Video video;
        bool View_Scroll;
        bool Music_Was_Paused;
        /// <summary>
        /// Index into Unlocked of the highlighted entry in My Fortunes, 0 to 201 with wrap-around.
        /// </summary>
        int Selected;
        /// <summary>
        /// Which of the four image_end pictures shows under an opened scroll; left and right cycle
        /// it through 0 to 3.
        /// </summary>
        int Ending;
        int Shake_Counter;
        int Fade_Delay;
        /// <summary>
        /// Count of unlocked scrolls, recounted on each play frame only in trial mode, where 15 or
        /// more stops code entry.
        /// </summary>
        int Number_Unlocked;
        float View_Counter;
        Texture2D image_stage;
        Texture2D image_frame;
        Texture2D image_controls;
        Texture2D image_arrow;
        Texture2D image_continue;
        Texture2D image_unlock;
        Texture2D image_door;
        Texture2D image_star;
        Texture2D image_help;
        Texture2D image_fail_left;
        Texture2D image_fail_right;
        /// <summary>
        /// Random offset added to the stage 5 scroll drawing while Shake_Counter counts down, zero
        /// otherwise.
        /// </summary>
        Vector2 Shake;
        state State = state.Load;
        /// <summary>
        /// The single pending message box; a new Error_Call overwrites whatever it held.
        /// </summary>
        error Error = new error();
        ZoomScrollInput MIROVIA = new ZoomScrollInput();
        /// <summary>
        /// Buffer that XmlSerializer writes and reads; Save_Set and Load_Set copy Unlocked into and
        /// out of it.
        /// </summary>
        SaveGameData savegamedata = new SaveGameData();
        /// <summary>
        /// Used both as the container name and, with ".sav" appended, as the file name inside it.
        /// </summary>
        string File_Name = "Fortune_Cookies_In_Bed_Save";
        /// <summary>
        /// The covers array and Titles must have the same length, since both are indexed by
        /// MIROVIA.Image.
        /// </summary>
        Texture2D[] image_covers = new Texture2D[38];
        /// <summary>
        /// Titles[i] is drawn centred in the bar above the carousel whenever cover i is selected.
        /// </summary>
        string[] Titles = new string[] { "A Killer's Dream", "Crisis Nuclear Holocaust", "Mirror", "Advanced Rock Paper Scissors", "Arrow Run", "Bed Time Nursery Rhymes", "Blow", "Cassie's Corner", "Drop Zone", "Head Shot", "Head Shot 2", "Head Shot Z", "The Secret To The Perfect Pickup Line", "Reef Rave", "The Drinking Game", "The Headsman", "Wacky Water Fun", "War: The Card Game Advanced", "Who Did I Date Last Night?", "Don't Be Nervous Talking To Girls", "Hotel Danger", "Boom Chick Chick", "Mind Warp", "Murder On Snake Road", "Asylum", "Hockey Fights", "Toad Man's Bizarre Quest", "Catch Me If You Can", "Johnny's Minefield", "Johnny's Skydiving Lessons", "Ranger", "Try Not To Fart", "RAID", "So Many Girls So Little Time", "Game 35", "Outbreak On Uranus", "Shooting Models", "Fortune Cookies In Bed" };
        /// <summary>
        /// True while the title waits for Start; it also means no profile or storage is bound, so
        /// Check_Profile returns early and Draw shows no LOADING bar.
        /// </summary>
        bool Press_Start = true;
        /// <summary>
        /// Number of Load calls that return at once before the blocking content loads run.
        /// </summary>
        int Load_Wait = 3;
        /// <summary>
        /// Frames for the doors to close or open; Fade reaches this value when the doors are shut.
        /// </summary>
        int Fade_Speed = 15;
        /// <summary>
        /// Labels for the long menu; its item count is 5 in trial mode and 4 otherwise, so the last
        /// label appears only in trial.
        /// </summary>
        string[] Menu_Items = new string[] { "Play", "How To Play", "Music", "Bluefinch Studio", "Unlock Full Game" };
        Color Text_Color = Color.Black;
        VideoPlayer player = new VideoPlayer();
        bool Music_Is_On = true;
        /// <summary>
        /// Chooses the four-shortcut title menu over the cursor list; both Title_Nav and Title_Draw
        /// branch on it.
        /// </summary>
        bool Menu_Short = true;
        /// <summary>
        /// When false, Start marks data as loaded at once and no storage, profile check or save
        /// bars are used.
        /// </summary>
        bool Uses_Data = true;
        float View_Counter_Max = 10f;
        /// <summary>
        /// One code per scroll: a match with Combo[i] unlocks image_scroll[i]. Init_Game fills it
        /// with no two codes equal.
        /// </summary>
        List<combo> Combo = new List<combo>();
        /// <summary>
        /// Sprites of this round's presses, kept in step with My_Combo.Number so indices 0 to
        /// Number - 1 are always present.
        /// </summary>
        List<button> Button = new List<button>();
        List<Particle> Star = new List<Particle>();
        /// <summary>
        /// Presses entered this round; Number is both the count and the next slot to fill.
        /// </summary>
        combo My_Combo = new combo();
        reveal Reveal = new reveal();
        unlock Unlock = new unlock();
        AddPrompt Add = new AddPrompt();
        Texture2D[] image_transition = new Texture2D[7];
        Texture2D[] image_scroll = new Texture2D[202];
        Texture2D[] image_end = new Texture2D[4];
        Texture2D[] image_button = new Texture2D[4];
        Texture2D[] image_blank = new Texture2D[3];
        Texture2D[] image_add = new Texture2D[4];
        Texture2D[] image_end_left = new Texture2D[10];
        Texture2D[] image_end_right = new Texture2D[10];
        /// <summary>
        /// Unlocked[i] records that scroll i was found. Its length sets how many codes Init_Game
        /// builds, and image_scroll and SaveGameData.Unlocked are both indexed over its full range.
        /// </summary>
        bool[] Unlocked = new bool[202];
        /// <summary>
        /// Colours in button code order 0 to 3, that is A, B, X, Y.
        /// </summary>
        Color[] Button_Colour = new Color[] { Color.LightGreen, Color.LightCoral, Color.LightBlue, Color.Yellow };

        /// <summary>
        /// Requests a 1280x720 back buffer, which every hard-coded screen position assumes, and
        /// adds the gamer services component that the Guide, Gamer and storage calls use.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
            Components.Add(new GamerServicesComponent(this));
        }

        /// <summary>
        /// Creates the XACT engine and banks before base.Initialize, which goes on to call
        /// LoadContent; the music cue is fetched here but first played by Init_Title.
        /// </summary>
        protected override void Initialize()
        {
            MyAudioEngine = new AudioEngine("Content\\audio.xgs");
            MyWaveBank = new WaveBank(MyAudioEngine, "Content\\Wave Bank.xwb");
            MySoundBank = new SoundBank(MyAudioEngine, "Content\\Sound Bank.xsb");
            Volume = MyAudioEngine.GetCategory("Music");
            Music = MySoundBank.GetCue("music");
            base.Initialize();
        }

        /// <summary>
        /// Loads only the fonts and the two images that the Load screen and door overlay draw;
        /// every other asset is loaded later by Load.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Font = Content.Load<SpriteFont>("Font");
            Font2 = Content.Load<SpriteFont>("Font2");
            image_upsell = Content.Load<Texture2D>("upsell");
            image_door = Content.Load<Texture2D>("door");
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Runs one frame of logic: the queued message box first, then either the save countdown or
        /// the current screen's handler, followed by coin spin, Guide pause handling and the audio
        /// engine update.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            if (Error.Show) Error_Show();

            if (!Error.Show && !Guide.IsVisible)
            {
                if (SaveGameRequested > 0)
                {
                    if (SaveGameRequested == 1) SaveData();
                    SaveGameRequested--;
                }
                else if (Fade == 0 && Fade_Target == 0)
                {
                    // Handlers run only when the doors are fully open and not moving, so input is
                    // ignored during any transition.
                    if (State == state.Load) Load();
                    else if (State == state.Splash) Splash_Nav();
                    else if (State == state.Title) Title_Nav();
                    else if (State == state.ZoomScroll) MIROVIA_Nav();
                    else if (State == state.My_Fortunes) My_Fortunes_Nav();
                    else Play_Nav();

                    // The profile and purchase checks follow the handler each frame; Check_Profile
                    // is also what steps LoadData forward.
                    Check_Profile();
                    Check_Trial_Mode();
                }
            }

            // Coin advances by whole degrees, so the exact test for 360 is reached and the angle
            // wraps to 0.
            if (State == state.Splash || State == state.ZoomScroll)
            {
                Coin++;
                if (Coin == 360f) Coin = 0f;
            }

            // Opening the Guide during play pauses the game and marks the pause as Guide-caused;
            // only a pause marked this way is lifted automatically when the Guide closes.
            if (Guide.IsVisible && State == state.Play && !Pause)
            {
                Guide_Paused = true;
                Pause_Game();
            }

            if (!Guide.IsVisible && State == state.Play && Pause && Guide_Paused) UnPause_Game();

            // The XACT engine must be updated every frame for cues to play and for volume changes
            // to apply.
            MyAudioEngine.Update();
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the current screen, then the SAVING and LOADING bars, then the doors last so they
        /// cover everything. FadeScreen runs here too, so fades advance once per drawn frame.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();

            if (State == state.Load)
            {
                spriteBatch.Draw(image_upsell, Vector2.Zero, Color.White);
                spriteBatch.DrawString(Font, "LOADING", new Vector2(640f, 485f), Color.White, 0f, new Vector2(Font.MeasureString("LOADING").X / 2f, Font.MeasureString("0").Y / 2f), 0.75f, SpriteEffects.None, 0f);
            }
            else if (State == state.Title) Title_Draw();
            else if (State == state.Splash) Splash_Draw();
            else if (State == state.ZoomScroll) MIROVIA_Draw();
            else if (State == state.My_Fortunes) My_Fortunes_Draw();
            else Play_Draw();

            // SAVING shows while a save is pending; LOADING shows after Start until LoadData
            // finishes, unless a removed memory unit has set No_Load.
            if (Uses_Data)
            {
                if (SaveGameRequested > 0)
                {
                    spriteBatch.Draw(image_mirovia_bar, new Vector2(640f, 648 - image_mirovia_bar.Height / 2), null, Color.White, 0f, new Vector2(image_mirovia_bar.Width / 2, image_mirovia_bar.Height / 2), 1f, SpriteEffects.None, 0f);
                    spriteBatch.DrawString(Font, "SAVING", new Vector2(640f, 648 - image_mirovia_bar.Height / 2), Color.Black, 0f, new Vector2(Font.MeasureString("SAVING").X / 2f, Font.MeasureString("0").Y / 2f), 1f, SpriteEffects.None, 0f);
                }

                if (!Press_Start && !DataLoaded && !Error.No_Load)
                {
                    spriteBatch.Draw(image_mirovia_bar, new Vector2(640f, 360f), null, Color.White, 0f, new Vector2(image_mirovia_bar.Width / 2, image_mirovia_bar.Height / 2), 1f, SpriteEffects.None, 0f);
                    spriteBatch.DrawString(Font, "LOADING", new Vector2(640f, 360f), Color.Black, 0f, new Vector2(Font.MeasureString("LOADING").X / 2f, Font.MeasureString("0").Y / 2f), 1f, SpriteEffects.None, 0f);
                }
            }

            FadeScreen();

            // The doors slide in as Fade goes from 0 to Fade_Speed: the left centre moves from
            // -360 to 360 and the right from 1640 to 920, mirror images about x 640. Example: Fade
            // 5 of 15 puts them at -120 and 1400; Fade 15 puts them at 360 and 920.
            spriteBatch.Draw(image_door, new Vector2(MathHelper.Lerp(-360f, 360f, (float)Fade / Fade_Speed), 360f), null, Color.White, 0f, new Vector2(image_door.Width / 2, image_door.Height / 2), 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(image_door, new Vector2(MathHelper.Lerp(1640f, 920f, (float)Fade / Fade_Speed), 360f), null, Color.White, 0f, new Vector2(image_door.Width / 2, image_door.Height / 2), 1f, SpriteEffects.FlipHorizontally, 0f);

            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// The first Load_Wait calls return at once, so Draw shows the loading screen for those
        /// frames; then all remaining textures and the video load synchronously in one call, codes
        /// are built and the splash fade begins.
        /// </summary>
        void Load()
        {
            if (Load_Wait > 0)
            {
                Load_Wait--;
                return;
            }

            video = Content.Load<Video>("video");
            image_fail_left = Content.Load<Texture2D>("fail_left");
            image_fail_right = Content.Load<Texture2D>("fail_right");
            image_help = Content.Load<Texture2D>("help");
            image_star = Content.Load<Texture2D>("star");
            image_door = Content.Load<Texture2D>("door");
            image_unlock = Content.Load<Texture2D>("unlocked");
            image_continue = Content.Load<Texture2D>("continue");
            image_arrow = Content.Load<Texture2D>("arrow");
            image_controls = Content.Load<Texture2D>("controls");
            image_frame = Content.Load<Texture2D>("frame");
            image_stage = Content.Load<Texture2D>("stage");
            image_volume0 = Content.Load<Texture2D>("volume0");
            image_volume1 = Content.Load<Texture2D>("volume1");
            image_video_title = Content.Load<Texture2D>("video_title");
            image_title = Content.Load<Texture2D>("title");
            image_box = Content.Load<Texture2D>("box");
            image_control_a = Content.Load<Texture2D>("control_a");
            image_control_b = Content.Load<Texture2D>("control_b");
            image_control_x = Content.Load<Texture2D>("control_x");
            image_control_y = Content.Load<Texture2D>("control_y");
            image_control_back = Content.Load<Texture2D>("back");
            image_menu_pointer = Content.Load<Texture2D>("menu_pointer");
            image_mirovia_bar = Content.Load<Texture2D>("MIROVIA/mirovia_bar");
            image_mirovia_back = Content.Load<Texture2D>("MIROVIA/mirovia_back");
            image_mirovia_arrow = Content.Load<Texture2D>("MIROVIA/mirovia_arrow");
            image_mirovia_controls = Content.Load<Texture2D>("MIROVIA/mirovia_controls");
            image_mirovia_coin = Content.Load<Texture2D>("MIROVIA/mirovia_coin");
            image_mirovia_logo = Content.Load<Texture2D>("MIROVIA/mirovia_logo");

            // Numbered assets are loaded by index, so each array length decides which files must
            // exist; for example, image_scroll needs scrolls/0 through scrolls/201.
            for (int i = 0; i < image_covers.Length; i++)
                image_covers[i] = Content.Load<Texture2D>("MIROVIA/cover (" + i.ToString() + ")");
            for (int i = 0; i < image_transition.Length; i++)
                image_transition[i] = Content.Load<Texture2D>("transition" + i.ToString());
            for (int i = 0; i < image_scroll.Length; i++)
                image_scroll[i] = Content.Load<Texture2D>("scrolls/" + i.ToString());
            for (int i = 0; i < image_end.Length; i++)
                image_end[i] = Content.Load<Texture2D>("end" + i.ToString());
            for (int i = 0; i < image_button.Length; i++)
                image_button[i] = Content.Load<Texture2D>("button" + i.ToString());
            for (int i = 0; i < image_blank.Length; i++)
                image_blank[i] = Content.Load<Texture2D>("paper" + i.ToString());
            for (int i = 0; i < image_add.Length; i++)
                image_add[i] = Content.Load<Texture2D>("titlescreenadd" + i.ToString());
            for (int i = 0; i < image_end_left.Length; i++)
                image_end_left[i] = Content.Load<Texture2D>("endleft" + i.ToString());
            for (int i = 0; i < image_end_right.Length; i++)
                image_end_right[i] = Content.Load<Texture2D>("endright" + i.ToString());

            // The combinations are built once per run from MyMath's fixed seed, so every session has
            // the same codes.
            Init_Game();
            // Once this fade starts, handlers stop until the doors reopen on Splash, so the loads
            // above run only once.
            FadeTo(state.Splash);
        }

        /// <summary>
        /// Builds one code per scroll by drawing four values and redrawing the whole code while it
        /// equals any earlier one. Player input can form 4^4 = 256 codes, of which 202 are used.
        /// </summary>
        void Init_Game()
        {
            // Trial sessions start marked as unpaid, so Check_Trial_Mode can notice a later
            // purchase.
            if (Guide.IsTrialMode) I_Bought_The_Game = false;
            Guide.NotificationPosition = NotificationPosition.BottomCenter;

            for (int i = 0; i < Unlocked.Length; i++)
            {
                Combo.Add(new combo());
                combo current = Combo[Combo.Count - 1];
                bool unique;
                do
                {
                    current.Button[0] = MyMath.GetRNDInteger(0, 3);
                    current.Button[1] = MyMath.GetRNDInteger(0, 3);
                    current.Button[2] = MyMath.GetRNDInteger(0, 3);
                    current.Button[3] = MyMath.GetRNDInteger(0, 3);
                    unique = true;
                    // j stops before the last entry, which is the code being drawn, so it is
                    // compared only with earlier codes.
                    for (int j = 0; j < Combo.Count - 1; j++)
                    {
                        if (Combo[j].Button[0] == current.Button[0] && Combo[j].Button[1] == current.Button[1] && Combo[j].Button[2] == current.Button[2] && Combo[j].Button[3] == current.Button[3])
                        {
                            unique = false;
                            break;
                        }
                    }
                } while (!unique);
            }
        }

        /// <summary>
        /// Runs when the doors close on the title. It drops storage bindings only if the player is
        /// back at Press Start (set by Back, LoadData's error path or Check_Profile); a return from
        /// another screen keeps them. It also resets the menu cursor and advert and starts or
        /// resumes the music.
        /// </summary>
        void Init_Title()
        {
            if (Press_Start)
            {
                StorageDeviceSelected = false;
                Storage_Device = null;
                Storage_Container = null;
                Container_Result = null;
            }
            Menu_Selection = 0;
            Add = new AddPrompt();

            // A cue that is not playing is replaced by a fresh one from the sound bank before
            // Play; otherwise a paused cue is resumed.
            if (!Music.IsPlaying)
            {
                Music = MySoundBank.GetCue("music");
                Music.Play();
            }
            else if (Music.IsPaused) Music.Resume();

            State = state.Title;
        }

        /// <summary>
        /// Resets one round when the doors close on Play: no presses, button sprites, particles,
        /// reveal or unlock, and both pause flags cleared. Combo and Unlocked are kept.
        /// </summary>
        void Init_Level()
        {
            My_Combo = new combo();
            Button = new List<button>();
            Star = new List<Particle>();
            Reveal = new reveal();
            Unlock = new unlock();
            Pause = false;
            Guide_Paused = false;
        }

        /// <summary>
        /// Counts handler frames: the splash cue plays on the first, and the fade to the title
        /// starts on the 120th. The counter is only ever incremented.
        /// </summary>
        void Splash_Nav()
        {
            Splash_Counter++;
            if (Splash_Counter == 1) MySoundBank.PlayCue("dalsaza");
            if (Splash_Counter == 120) FadeTo(state.Title);
        }

        /// <summary>
        /// Spins the coin under a fixed logo, both centred on the screen.
        /// </summary>
        void Splash_Draw()
        {
            spriteBatch.Draw(image_mirovia_coin, new Vector2(640f, 360f), null, Color.White, MathHelper.ToRadians(Coin), new Vector2(image_mirovia_coin.Width / 2, image_mirovia_coin.Height / 2), 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(image_mirovia_logo, new Vector2(640f, 360f), null, Color.White, 0f, new Vector2(image_mirovia_logo.Width / 2, image_mirovia_logo.Height / 2), 1f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Handles two title phases: waiting for Start on any pad, then the menu on the chosen pad
        /// once data is ready. It also advances the advert animation every frame.
        /// </summary>
        void Title_Nav()
        {
            if (Press_Start)
            {
                // Back_Pressed clears only when no pad holds Back, so a Back still held from the
                // NEW PROFILE press does not exit at once.
                if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Released && GamePad.GetState(PlayerIndex.Two).Buttons.Back == ButtonState.Released && GamePad.GetState(PlayerIndex.Three).Buttons.Back == ButtonState.Released && GamePad.GetState(PlayerIndex.Four).Buttons.Back == ButtonState.Released)
                    Back_Pressed = false;

                if (!Back_Pressed)
                {
                    // The first pad found pressing Start becomes Primary_Pad and the loop stops;
                    // Back on any pad checked earlier in the loop exits the game.
                    for (int i = 0; i < 4; i++)
                    {
                        Control = GamePad.GetState((PlayerIndex)i);
                        if (Control.Buttons.Start == ButtonState.Pressed)
                        {
                            if (Uses_Data)
                            {
                                // Unlocks are cleared and DataLoaded dropped, so Check_Profile
                                // runs LoadData from the storage selector onward for this pad.
                                Create_Set();
                                DataLoaded = false;
                                StorageDeviceSelected = false;
                            }
                            else DataLoaded = true;
                            Menu_Selection = 0;
                            Press_Start = false;
                            Primary_Pad = i;
                            MySoundBank.PlayCue("click");
                            break;
                        }
                        if (Control.Buttons.Back == ButtonState.Pressed) Exit();
                    }
                }
            }
            else if (!Uses_Data || (DataLoaded && Storage_Device != null && Storage_Device.IsConnected && SaveGameRequested == 0))
            {
                // Menu input waits until data is loaded, the device is still connected and no save
                // is pending; Uses_Data false skips all three.
                Control = GamePad.GetState((PlayerIndex)Primary_Pad);
                if (Control.Buttons.A == ButtonState.Released) A_Pressed = false;
                if (Control.Buttons.Back == ButtonState.Released) Back_Pressed = false;

                if (Menu_Short)
                {
                    if (Control.Buttons.B == ButtonState.Released) B_Pressed = false;
                    if (Control.Buttons.X == ButtonState.Released) X_Pressed = false;

                    // Short menu: A plays, X opens My Fortunes, B toggles music and Y opens the
                    // carousel.
                    if (Control.Buttons.A == ButtonState.Pressed)
                    {
                        if (!A_Pressed)
                        {
                            FadeTo(state.Play);
                            MySoundBank.PlayCue("click");
                            A_Pressed = true;
                        }
                    }
                    else if (Control.Buttons.X == ButtonState.Pressed)
                    {
                        if (!X_Pressed)
                        {
                            FadeTo(state.My_Fortunes);
                            MySoundBank.PlayCue("click");
                            X_Pressed = true;
                        }
                    }
                    else if (Control.Buttons.B == ButtonState.Pressed)
                    {
                        if (!B_Pressed)
                        {
                            // Muting goes through the category volume; the cue keeps playing at 0
                            // and is heard again at 1.
                            if (Music_Is_On)
                            {
                                Music_Is_On = false;
                                Volume.SetVolume(0f);
                            }
                            else
                            {
                                Music_Is_On = true;
                                Volume.SetVolume(1f);
                            }
                            MySoundBank.PlayCue("click");
                            B_Pressed = true;
                        }
                    }
                    else if (Control.Buttons.Y == ButtonState.Pressed)
                    {
                        // Y has no latch, but FadeTo stops this handler until the new screen is
                        // open, so a held Y acts once.
                        FadeTo(state.ZoomScroll);
                        MySoundBank.PlayCue("click");
                    }
                }
                else
                {
                    // A release needs both D-pad directions up and stick Y at exactly 0, so the
                    // stick must return fully to centre before the next step.
                    if (Control.DPad.Down == ButtonState.Released && Control.DPad.Up == ButtonState.Released && Control.ThumbSticks.Left.Y == 0f) Move_Pressed = false;

                    if (Control.DPad.Down == ButtonState.Pressed || Control.ThumbSticks.Left.Y < 0f)
                    {
                        if (!Move_Pressed)
                        {
                            // Down wraps past the last row: in trial 4 goes to 0 across 5 rows; in
                            // the full game 3 goes to 0 across 4 rows.
                            Menu_Selection++;
                            if ((Guide.IsTrialMode && Menu_Selection == Menu_Items.Length) || (!Guide.IsTrialMode && Menu_Selection == Menu_Items.Length - 1)) Menu_Selection = 0;
                            MySoundBank.PlayCue("nav");
                            Move_Pressed = true;
                        }
                    }
                    else if (Control.DPad.Up == ButtonState.Pressed || Control.ThumbSticks.Left.Y > 0f)
                    {
                        if (!Move_Pressed)
                        {
                            Menu_Selection--;
                            // Up from row 0 wraps to the last row, 4 in trial or 3 in the full
                            // game.
                            if (Menu_Selection == -1)
                            {
                                if (Guide.IsTrialMode) Menu_Selection = Menu_Items.Length - 1;
                                else Menu_Selection = Menu_Items.Length - 2;
                            }
                            MySoundBank.PlayCue("nav");
                            Move_Pressed = true;
                        }
                    }
                    else if (Control.Buttons.A == ButtonState.Pressed)
                    {
                        if (!A_Pressed)
                        {
                            // Rows act by index: 0 plays, 1 toggles music, 2 opens the carousel
                            // and 3 opens the marketplace; index 4 only plays the click.
                            if (Menu_Selection == 0)
                            {
                                FadeTo(state.Play);
                            }
                            else if (Menu_Selection == 1)
                            {
                                if (Music_Is_On)
                                {
                                    Music_Is_On = false;
                                    Volume.SetVolume(0f);
                                }
                                else
                                {
                                    Music_Is_On = true;
                                    Volume.SetVolume(1f);
                                }
                            }
                            else if (Menu_Selection == 2)
                            {
                                FadeTo(state.ZoomScroll);
                            }
                            else if (Menu_Selection == 3)
                            {
                                // The marketplace needs a signed-in LIVE profile on the primary
                                // pad with permission to buy content; otherwise a message box
                                // explains the requirement.
                                if (Gamer.SignedInGamers[(PlayerIndex)Primary_Pad] != null && Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].IsSignedInToLive && Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].Privileges.AllowPurchaseContent)
                                {
                                    Menu_Selection = 0;
                                    MySoundBank.PlayCue("click");
                                    Guide.ShowMarketplace((PlayerIndex)Primary_Pad);
                                }
                                else
                                {
                                    Error_Call((PlayerIndex)Primary_Pad, "MESSAGE FOR PLAYER " + (Primary_Pad + 1).ToString(), "A signed in gamer profile is required to unlock the full game.  A LIVE profile is also required.  There are no profiles currently signed in, or the profile is not signed in to LIVE.", new List<string> { "Ok" }, MessageBoxIcon.Alert);
                                }
                            }
                            MySoundBank.PlayCue("click");
                            A_Pressed = true;
                        }
                    }
                }

                if (Control.Buttons.Back == ButtonState.Pressed)
                {
                    if (!Back_Pressed)
                    {
                        // Back returns to Press Start and drops the storage binding, so the next
                        // Start chooses a profile and device afresh.
                        Press_Start = true;
                        StorageDeviceSelected = false;
                        Storage_Device = null;
                        Storage_Container = null;
                        Container_Result = null;
                        MySoundBank.PlayCue("click");
                        Back_Pressed = true;
                    }
                }
            }

            Pulse += 0.1f;
            if (Pulse >= 360f) Pulse -= 360f;

            // Advert cycle of 140 frames: stage 0 holds for 120, stage 1 is a 10-frame swap after
            // which Number advances and wraps from 3 to 0, and stage 2 shakes for 10.
            if (Add.Stage == 0)
            {
                Add.Counter++;
                if (Add.Counter >= 120f)
                {
                    Add.Stage = 1;
                    Add.Counter = 0f;
                    MySoundBank.PlayCue("deal");
                }
            }
            else if (Add.Stage == 1)
            {
                Add.Counter++;
                if (Add.Counter >= 10f)
                {
                    Add.Stage = 2;
                    Add.Counter = 0f;
                    Add.Number++;
                    if (Add.Number > 3) Add.Number = 0;
                }
            }
            else if (Add.Stage == 2)
            {
                Add.Shake = !Add.Shake;
                Add.Counter++;
                if (Add.Counter >= 10f)
                {
                    Add.Stage = 0;
                    Add.Counter = 0f;
                }
            }
        }

        /// <summary>
        /// Draws the title art, the advert pinned to the right edge, then either the pulsing PRESS
        /// START or, once data is loaded and no save is pending, the menu, plus the Back hint.
        /// </summary>
        void Title_Draw()
        {
            spriteBatch.Draw(image_title, Vector2.Zero, Color.White);

            Texture2D current = image_add[Add.Number];
            if (Add.Stage == 0)
            {
                // x = 1280 - width with a left-edge origin puts the advert's right edge on the
                // screen edge.
                spriteBatch.Draw(current, new Vector2(1280 - current.Width, current.Height / 2), null, Color.White, 0f, new Vector2(0f, current.Height / 2), 1f, SpriteEffects.None, 0f);
            }
            else if (Add.Stage == 1)
            {
                // During the swap the current image rises and fades out while the next rises from
                // below into place and fades in, both over Add.Counter / 10; when Number is 3 the
                // incoming image is image_add[0].
                spriteBatch.Draw(current, new Vector2(1280 - current.Width, MathHelper.Lerp(current.Height / 2, 72 + current.Height / 2 - current.Height, Add.Counter / 10f)), null, Color.White * MathHelper.Lerp(1f, 0f, Add.Counter / 10f), 0f, new Vector2(0f, current.Height / 2), 1f, SpriteEffects.None, 0f);
                if (Add.Number + 1 <= 3)
                {
                    Texture2D next = image_add[Add.Number + 1];
                    spriteBatch.Draw(next, new Vector2(1280 - current.Width, MathHelper.Lerp(current.Height / 2 + next.Height, 72 + current.Height / 2, Add.Counter / 10f)), null, Color.White * MathHelper.Lerp(0f, 1f, Add.Counter / 10f), 0f, new Vector2(0f, next.Height / 2), 1f, SpriteEffects.None, 0f);
                }
                else
                {
                    spriteBatch.Draw(image_add[0], new Vector2(1280 - current.Width, MathHelper.Lerp(current.Height / 2 + image_add[0].Height, 72 + current.Height / 2, Add.Counter / 10f)), null, Color.White * MathHelper.Lerp(0f, 1f, Add.Counter / 10f), 0f, new Vector2(0f, image_add[0].Height / 2), 1f, SpriteEffects.None, 0f);
                }
            }
            else if (Add.Stage == 2)
            {
                // Add.Shake flips every frame, so the image alternates 5 px above and 5 px below
                // its rest height.
                if (Add.Shake) spriteBatch.Draw(current, new Vector2(1280 - current.Width, current.Height / 2 - 5), null, Color.White, 0f, new Vector2(0f, current.Height / 2), 1f, SpriteEffects.None, 0f);
                else spriteBatch.Draw(current, new Vector2(1280 - current.Width, current.Height / 2 + 5), null, Color.White, 0f, new Vector2(0f, current.Height / 2), 1f, SpriteEffects.None, 0f);
            }

            if (Press_Start)
            {
                // Scale pulses between 0.70 and 0.80 as Math.Sin(Pulse) / 20 swings by 0.05.
                spriteBatch.DrawString(Font, "PRESS START", new Vector2(845f, 460f), Text_Color, 0f, new Vector2(Font.MeasureString("PRESS START").X / 2f, Font.MeasureString("0").Y / 2f), 0.75f + (float)Math.Sin(Pulse) / 20f, SpriteEffects.None, 0f);
            }
            else if (DataLoaded && SaveGameRequested == 0)
            {
                if (Menu_Short) Draw_Main_Menu_Short();
                else Draw_Main_Menu_Long();
            }

            // 1152 and 648 are 90 percent of 1280 and 720, and 128 and 72 are 10 percent; hints
            // and bars sit against these inner margins.
            spriteBatch.Draw(image_control_back, new Vector2(1152 - image_control_back.Width, 648 - image_control_back.Height / 2), null, Color.White, 0f, new Vector2(0f, image_control_back.Height / 2), 1f, SpriteEffects.None, 0f);
            // Back reads EXIT before Start and NEW PROFILE after it, matching Title_Nav, where
            // Back exits or returns to Press Start.
            if (Press_Start)
                spriteBatch.DrawString(Font, "EXIT", new Vector2(1152 - image_control_back.Width - 5 - Font.MeasureString("EXIT").X * 0.75f, 648 - image_control_back.Height / 2 + 2), Text_Color, 0f, new Vector2(0f, Font.MeasureString("0").Y / 2f), 0.75f, SpriteEffects.None, 0f);
            else
                spriteBatch.DrawString(Font, "NEW PROFILE", new Vector2(1152 - image_control_back.Width - 5 - Font.MeasureString("NEW PROFILE").X * 0.75f, 648 - image_control_back.Height / 2 + 2), Text_Color, 0f, new Vector2(0f, Font.MeasureString("0").Y / 2f), 0.75f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Centres the carousel on cover 19 of 38 and sizes the thumbnail strip: 1152 / 38 gives 30
        /// px slots by integer division, and Scale = 30 / 1280 draws a 1280-px-wide cover exactly
        /// one slot wide.
        /// </summary>
        void MIROVIA_Init()
        {
            MIROVIA.Image = image_covers.Length / 2;
            MIROVIA.Width = 1152 / image_covers.Length;
            MIROVIA.Scale = MIROVIA.Width / 1280f;
        }

        /// <summary>
        /// Steps any running slide, then starts a new slide, a zoom or an exit from input, then
        /// moves the zoom timer. A slide blocks zooming and exiting, and a showing zoom blocks
        /// slides.
        /// </summary>
        void MIROVIA_Nav()
        {
            Control = GamePad.GetState((PlayerIndex)Primary_Pad);
            if (Control.Buttons.Back == ButtonState.Released) Back_Pressed = false;
            if (Control.Buttons.A == ButtonState.Released) MIROVIA.A_Pressed = false;
            if (Control.Buttons.B == ButtonState.Released) MIROVIA.B_Pressed = false;

            // Move_Amount builds up to plus or minus Duration_Max, one full cover spacing; when
            // the slide ends, Image steps the same way with wrap and the offset resets. Example:
            // Right gives speed -5, so after 10 frames Move_Amount is -50 and Image goes up by
            // one.
            if (MIROVIA.Move_Duration > 0)
            {
                MIROVIA.Move_Duration -= Math.Abs(MIROVIA.Move_Speed);
                MIROVIA.Move_Amount += MIROVIA.Move_Speed;
                if (MIROVIA.Move_Duration == 0)
                {
                    if (MIROVIA.Move_Speed < 0)
                    {
                        MIROVIA.Image++;
                        if (MIROVIA.Image > image_covers.Length - 1) MIROVIA.Image = 0;
                    }
                    else
                    {
                        MIROVIA.Image--;
                        if (MIROVIA.Image < 0) MIROVIA.Image = image_covers.Length - 1;
                    }
                    MIROVIA.Move_Amount = 0;
                }
            }
            else MIROVIA.Move_Amount = 0;

            // Left sets a positive speed (covers move right, Image goes down) and Right a negative
            // one; the stick uses Speed_LS, twice the D-pad speed, so its slide takes 5 frames
            // instead of 10.
            if (Control.DPad.Left == ButtonState.Pressed)
            {
                if (MIROVIA.Zoom_Timer == 0f && MIROVIA.Move_Duration == 0)
                {
                    MIROVIA.Move_Duration = MIROVIA.Duration_Max;
                    MIROVIA.Move_Speed = MIROVIA.Speed_Dpad;
                    MIROVIA.Move_Amount = 0;
                    MySoundBank.PlayCue("nav");
                }
            }
            else if (Control.DPad.Right == ButtonState.Pressed)
            {
                if (MIROVIA.Zoom_Timer == 0f && MIROVIA.Move_Duration == 0)
                {
                    MIROVIA.Move_Duration = MIROVIA.Duration_Max;
                    MIROVIA.Move_Speed = -MIROVIA.Speed_Dpad;
                    MIROVIA.Move_Amount = 0;
                    MySoundBank.PlayCue("nav");
                }
            }
            else if (Control.ThumbSticks.Left.X != 0f)
            {
                if (MIROVIA.Zoom_Timer == 0f && MIROVIA.Move_Duration == 0)
                {
                    if (Control.ThumbSticks.Left.X < 0f)
                    {
                        MIROVIA.Move_Duration = MIROVIA.Duration_Max;
                        MIROVIA.Move_Speed = MIROVIA.Speed_LS;
                        MIROVIA.Move_Amount = 0;
                        MySoundBank.PlayCue("nav");
                    }
                    if (Control.ThumbSticks.Left.X > 0f)
                    {
                        MIROVIA.Move_Duration = MIROVIA.Duration_Max;
                        MIROVIA.Move_Speed = -MIROVIA.Speed_LS;
                        MIROVIA.Move_Amount = 0;
                        MySoundBank.PlayCue("nav");
                    }
                }
            }
            else if (Control.Buttons.Back == ButtonState.Pressed)
            {
                // Back and B first close a zoom; only when no zoom is showing, including its
                // shrink animation, do they fade to the title.
                if (!Back_Pressed)
                {
                    if (MIROVIA.Move_Duration == 0 && MIROVIA.Is_Zoomed) MIROVIA.Is_Zoomed = false;
                    else if (MIROVIA.Zoom_Timer == 0f) FadeTo(state.Title);
                    MySoundBank.PlayCue("click");
                    Back_Pressed = true;
                }
            }
            else if (Control.Buttons.A == ButtonState.Pressed)
            {
                if (MIROVIA.Move_Duration == 0 && !MIROVIA.A_Pressed)
                {
                    // Zooming in restarts Zoom_Timer from 0, so the enlarge animation always
                    // begins from the small cover.
                    if (!MIROVIA.Is_Zoomed)
                    {
                        MIROVIA.Is_Zoomed = true;
                        MIROVIA.Zoom_Timer = 0f;
                    }
                    else MIROVIA.Is_Zoomed = false;
                    MySoundBank.PlayCue("click");
                    MIROVIA.A_Pressed = true;
                }
            }
            else if (Control.Buttons.B == ButtonState.Pressed)
            {
                if (!MIROVIA.B_Pressed)
                {
                    if (MIROVIA.Move_Duration == 0 && MIROVIA.Is_Zoomed) MIROVIA.Is_Zoomed = false;
                    else if (MIROVIA.Zoom_Timer == 0f) FadeTo(state.Title);
                    MySoundBank.PlayCue("click");
                    MIROVIA.B_Pressed = true;
                }
            }

            // Zoom_Timer moves one step per frame toward Zoom_Timer_Max (15) while zoomed, or
            // toward 0 otherwise, driving both enlarge and shrink.
            if (MIROVIA.Is_Zoomed)
            {
                if (MIROVIA.Zoom_Timer < MIROVIA.Zoom_Timer_Max) MIROVIA.Zoom_Timer++;
            }
            else
            {
                if (MIROVIA.Zoom_Timer > 0f) MIROVIA.Zoom_Timer--;
            }
        }

        /// <summary>
        /// Draws background, spinning coin and title bar, the scaled carousel, then the selected or
        /// incoming cover again on top, the thumbnail strip with its arrow and hints, and the
        /// zoomed cover last.
        /// </summary>
        void MIROVIA_Draw()
        {
            int cover_y = 300;
            int strip_y = 154;

            spriteBatch.Draw(image_mirovia_back, Vector2.Zero, Color.White);
            spriteBatch.Draw(image_mirovia_coin, new Vector2(640f, 467f), null, Color.White, MathHelper.ToRadians(Coin), new Vector2(image_mirovia_coin.Width / 2, image_mirovia_coin.Height / 2), 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(image_mirovia_logo, new Vector2(640f, 467f), null, Color.White, 0f, new Vector2(image_mirovia_logo.Width / 2, image_mirovia_logo.Height / 2), 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(image_mirovia_bar, new Vector2(640 - image_mirovia_bar.Width / 2, 72f), Color.White);
            spriteBatch.DrawString(Font, Titles[MIROVIA.Image], new Vector2(640f, 72 + image_mirovia_bar.Height / 2), Color.Black, 0f, new Vector2(Font.MeasureString(Titles[MIROVIA.Image]).X / 2f, Font.MeasureString("0").Y / 2f), 1f, SpriteEffects.None, 0f);

            // progress runs from 1 at the start of a slide to 0 at its end, since Move_Duration
            // counts down.
            float progress = (float)MIROVIA.Move_Duration / MIROVIA.Duration_Max;

            for (int c = 0; c < image_covers.Length; c++)
            {
                // Covers sit Duration_Max (50) px apart, offset so Image lands at x 640, and
                // shrink by 0.0001 of scale per px from centre. Example: two covers right of Image
                // at rest gives x 740 and scale 0.24.
                int x = 640 + c * MIROVIA.Duration_Max - MIROVIA.Image * MIROVIA.Duration_Max + MIROVIA.Move_Amount;
                float scale = 0.25f - 0.0001f * Math.Abs(x - 640);
                // During a slide the leaving cover shrinks from 0.3 to its normal scale while the
                // cover it moves toward grows from its normal scale to 0.3.
                if (MIROVIA.Move_Duration > 0)
                {
                    if (c == MIROVIA.Image) scale = MathHelper.Lerp(scale, 0.3f, progress);
                    else if (MIROVIA.Move_Amount < 0 && c == MIROVIA.Image + 1) scale = MathHelper.Lerp(0.3f, scale, progress);
                    else if (MIROVIA.Move_Amount > 0 && c == MIROVIA.Image - 1) scale = MathHelper.Lerp(0.3f, scale, progress);
                }
                spriteBatch.Draw(image_covers[c], new Vector2(x, cover_y), null, Color.White, 0f, new Vector2(image_covers[c].Width / 2, image_covers[c].Height / 2), scale, SpriteEffects.None, 0f);
            }

            // Redrawing the centre cover after the loop puts it above its overlapping neighbours;
            // during a slide the incoming cover is redrawn instead, found by the wrapped index.
            if (MIROVIA.Move_Duration == 0)
            {
                spriteBatch.Draw(image_covers[MIROVIA.Image], new Vector2(640f, cover_y), null, Color.White, 0f, new Vector2(image_covers[MIROVIA.Image].Width / 2, image_covers[MIROVIA.Image].Height / 2), 0.3f, SpriteEffects.None, 0f);
            }
            else
            {
                int next;
                if (MIROVIA.Move_Speed < 0) next = MIROVIA.Image + 1;
                else next = MIROVIA.Image - 1;
                if (next < 0) next = image_covers.Length - 1;
                if (next > image_covers.Length - 1) next = 0;
                int x = 640 + next * MIROVIA.Duration_Max - MIROVIA.Image * MIROVIA.Duration_Max + MIROVIA.Move_Amount;
                spriteBatch.Draw(image_covers[next], new Vector2(x, cover_y), null, Color.White, 0f, new Vector2(image_covers[next].Width / 2, image_covers[next].Height / 2), MathHelper.Lerp(0.3f, 0.25f - 0.0001f * Math.Abs(x - 640), progress), SpriteEffects.None, 0f);
            }

            // Thumbnail strip: one MIROVIA.Width slot per cover from x 64, with the arrow under
            // the selected slot placed using cover 0's size.
            for (int c = 0; c < image_covers.Length; c++)
                spriteBatch.Draw(image_covers[c], new Vector2(64f + c * MIROVIA.Width, strip_y), null, Color.White, 0f, new Vector2(0f, image_covers[c].Height / 2), MIROVIA.Scale, SpriteEffects.None, 0f);

            spriteBatch.Draw(image_mirovia_arrow, new Vector2(64f + image_covers[0].Width / 2 * MIROVIA.Scale + MIROVIA.Image * MIROVIA.Width, strip_y + image_covers[0].Height / 2 * MIROVIA.Scale), null, Color.LightGreen, 0f, new Vector2(image_mirovia_arrow.Width / 2, 0f), 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(image_mirovia_controls, new Vector2(640f, 648 - image_mirovia_controls.Height), null, Color.White, 0f, new Vector2(image_mirovia_controls.Width / 2, 0f), 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(image_control_back, new Vector2(128f, 648 - image_control_back.Height / 2), null, Color.White, 0f, new Vector2(0f, image_control_back.Height / 2), 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Font, "BACK", new Vector2(128 + image_control_back.Width + 5, 648 - image_control_back.Height / 2 + 2), Color.White, 0f, new Vector2(0f, Font.MeasureString("0").Y / 2f), 0.75f, SpriteEffects.None, 0f);

            // The zoomed cover moves from y 300 at scale 0.3 to the screen centre at full size as
            // Zoom_Timer goes from 0 to 15.
            if (MIROVIA.Zoom_Timer > 0f)
                spriteBatch.Draw(image_covers[MIROVIA.Image], Vector2.Lerp(new Vector2(640f, cover_y), new Vector2(640f, 360f), MIROVIA.Zoom_Timer / MIROVIA.Zoom_Timer_Max), null, Color.White, 0f, new Vector2(image_covers[MIROVIA.Image].Width / 2, image_covers[MIROVIA.Image].Height / 2), MathHelper.Lerp(0.3f, 1f, MIROVIA.Zoom_Timer / MIROVIA.Zoom_Timer_Max), SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Runs one frame of a round: pause and unpause, code entry, the reveal sequence after four
        /// presses, and the quit prompt. Animations advance only while not paused.
        /// </summary>
        void Play_Nav()
        {
            Control = GamePad.GetState((PlayerIndex)Primary_Pad);

            // A lost pad queues a message box; Update then skips handlers until it is dismissed,
            // and it is queued again on the next handler frame if the pad is still missing.
            if (!Control.IsConnected)
                Error_Call((PlayerIndex)Primary_Pad, "GAMEPAD " + (Primary_Pad + 1).ToString() + " DISCONNECTED", "Your Xbox 360 Gamepad has become disconnected!", new List<string> { "Ok" }, MessageBoxIcon.Alert);

            if (!Pause)
            {
                if (Control.Buttons.Start == ButtonState.Released) Start_Pressed = false;
                // Pausing also starts the video that the pause screen shows; UnPause_Game stops
                // it.
                if (Control.Buttons.Start == ButtonState.Pressed && !Start_Pressed)
                {
                    Pause_Game();
                    MySoundBank.PlayCue("click");
                    player.Play(video);
                    Start_Pressed = true;
                }
            }
            else
            {
                if (Control.Buttons.Start == ButtonState.Released) Start_Pressed = false;
                if (Control.Buttons.B == ButtonState.Released) B_Pressed = false;
                if (Control.Buttons.A == ButtonState.Released) A_Pressed = false;

                // Start or B resumes only when both latches are clear and then sets both, so the
                // same held press cannot resume and pause again on the next frame.
                if (Control.Buttons.Start == ButtonState.Pressed || Control.Buttons.B == ButtonState.Pressed)
                {
                    if (!Start_Pressed && !B_Pressed)
                    {
                        UnPause_Game();
                        MySoundBank.PlayCue("click");
                        Start_Pressed = true;
                        B_Pressed = true;
                    }
                }
                else if (Control.Buttons.A == ButtonState.Pressed && !A_Pressed)
                {
                    // A toggles the video sound between full and silent.
                    if (player.Volume == 1f) player.Volume = 0f;
                    else player.Volume = 1f;
                    MySoundBank.PlayCue("click");
                    A_Pressed = true;
                }

                // Pause_Counter cycles through 0 to 30, a 31-frame loop; PAUSE is drawn for values
                // below 15, so it blinks.
                Pause_Counter++;
                if (Pause_Counter > 30) Pause_Counter = 0;
            }

            if (!Pause)
            {
                if (!Reveal.Active)
                {
                    // Trial mode recounts unlocks every frame; at 15 or more the face buttons stop
                    // entering codes and A offers the purchase instead.
                    if (Guide.IsTrialMode)
                    {
                        Number_Unlocked = 0;
                        for (int i = 0; i < Unlocked.Length; i++)
                            if (Unlocked[i]) Number_Unlocked++;
                    }

                    if (!Guide.IsTrialMode || Number_Unlocked < 15)
                    {
                        if (Control.Buttons.A == ButtonState.Released) A_Pressed = false;
                        if (Control.Buttons.B == ButtonState.Released) B_Pressed = false;
                        if (Control.Buttons.X == ButtonState.Released) X_Pressed = false;
                        if (Control.Buttons.Y == ButtonState.Released) Y_Pressed = false;

                        if (Control.Buttons.A == ButtonState.Pressed)
                        {
                            if (!A_Pressed)
                            {
                                // Codes are A=0, B=1, X=2, Y=3, matching image_button order. Entry
                                // stops at four presses because Check_Finished_Combo then sets
                                // Reveal.Active, so the slot index stays 0 to 3.
                                My_Combo.Button[My_Combo.Number] = 0;
                                Check_Finished_Combo(0);
                                MySoundBank.PlayCue("press");
                                A_Pressed = true;
                            }
                        }
                        else if (Control.Buttons.B == ButtonState.Pressed)
                        {
                            if (!B_Pressed)
                            {
                                My_Combo.Button[My_Combo.Number] = 1;
                                Check_Finished_Combo(1);
                                MySoundBank.PlayCue("press");
                                B_Pressed = true;
                            }
                        }
                        else if (Control.Buttons.X == ButtonState.Pressed)
                        {
                            if (!X_Pressed)
                            {
                                My_Combo.Button[My_Combo.Number] = 2;
                                Check_Finished_Combo(2);
                                MySoundBank.PlayCue("press");
                                X_Pressed = true;
                            }
                        }
                        else if (Control.Buttons.Y == ButtonState.Pressed)
                        {
                            if (!Y_Pressed)
                            {
                                My_Combo.Button[My_Combo.Number] = 3;
                                Check_Finished_Combo(3);
                                MySoundBank.PlayCue("press");
                                Y_Pressed = true;
                            }
                        }
                    }
                    else
                    {
                        if (Control.Buttons.A == ButtonState.Released) A_Pressed = false;
                        if (Control.Buttons.A == ButtonState.Pressed && !A_Pressed)
                        {
                            if (Guide.IsTrialMode)
                            {
                                // Same marketplace rule as the title menu: signed-in LIVE profile
                                // with purchase rights, or an explanatory box.
                                if (Gamer.SignedInGamers[(PlayerIndex)Primary_Pad] != null && Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].IsSignedInToLive && Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].Privileges.AllowPurchaseContent)
                                {
                                    MySoundBank.PlayCue("click");
                                    Guide.ShowMarketplace((PlayerIndex)Primary_Pad);
                                }
                                else
                                {
                                    Error_Call((PlayerIndex)Primary_Pad, "MESSAGE FOR PLAYER " + (Primary_Pad + 1).ToString(), "A signed in gamer profile is required to unlock the full game.  A LIVE profile is also required.  There are no profiles currently signed in, or the profile is not signed in to LIVE.", new List<string> { "Ok" }, MessageBoxIcon.Alert);
                                }
                            }
                            A_Pressed = true;
                        }
                    }
                }
                else if (Button[3].Counter == Button[3].Counter_Max)
                {
                    // The reveal waits until the fourth button has finished popping in (Button[3]
                    // exists because Reveal.Active is set only after four presses), then waits for
                    // A before sliding.
                    if (Reveal.Wait)
                    {
                        if (Control.Buttons.A == ButtonState.Released) A_Pressed = false;
                        if (Control.Buttons.A == ButtonState.Pressed && !A_Pressed)
                        {
                            Reveal.Wait = false;
                            MySoundBank.PlayCue("slide");
                            MySoundBank.PlayCue("click");
                            // A failed code pauses the music and plays the gong; the music resumes
                            // when the player dismisses the fail message.
                            if (Reveal.Failed)
                            {
                                Music.Pause();
                                MySoundBank.PlayCue("gong");
                            }
                            A_Pressed = true;
                        }
                    }
                    else
                    {
                        // Success runs stages 0 (picture slides in over Counter_Max), 1 (hold), 2
                        // (scroll rises), 3 (hold), 4 (picture slides out) and 5 (ending chooser).
                        // Failure runs 0, 2 (message waits for A), 4, then returns to entry.
                        if (Reveal.Stage == 0)
                        {
                            if (Reveal.Counter < Reveal.Counter_Max)
                            {
                                Reveal.Counter++;
                                if (Reveal.Counter == Reveal.Counter_Max)
                                {
                                    if (!Reveal.Failed) Reveal.Stage = 1;
                                    else Reveal.Stage = 2;
                                    // Counter is set to Long (60) for the hold that follows; on
                                    // the failed path it just sits there while stage 2 waits for
                                    // A.
                                    Reveal.Counter = Reveal.Long;
                                }
                            }
                        }

                        if (Reveal.Stage == 1)
                        {
                            if (Reveal.Counter > 0f)
                            {
                                Reveal.Counter--;
                                if (Reveal.Counter == 0f)
                                {
                                    Reveal.Stage = 2;
                                    // Counter has reached 0 here, so stage 2 counts up from 0 to
                                    // Short (30) while the scroll rises.
                                    Reveal.Counter_Max = Reveal.Short;
                                    MySoundBank.PlayCue("slide");
                                }
                            }
                        }
                        else if (Reveal.Stage == 2)
                        {
                            if (!Reveal.Failed)
                            {
                                if (Reveal.Counter < Reveal.Counter_Max)
                                {
                                    Reveal.Counter++;
                                    if (Reveal.Counter == Reveal.Counter_Max)
                                    {
                                        Reveal.Stage = 3;
                                        Reveal.Counter = Reveal.Long;
                                    }
                                }
                            }
                            else
                            {
                                // A failed reveal waits here with the message and continue hint
                                // showing; A moves straight to the slide-out, skipping both holds.
                                if (Control.Buttons.A == ButtonState.Released) A_Pressed = false;
                                if (Control.Buttons.A == ButtonState.Pressed && !A_Pressed)
                                {
                                    Reveal.Stage = 4;
                                    Reveal.Counter = 0f;
                                    // Clearing My_Combo empties the frames drawn under the leaving
                                    // picture, since Button_Draw draws only Number buttons; the
                                    // Button list itself is cleared when the slide-out ends.
                                    My_Combo = new combo();
                                    MySoundBank.PlayCue("slide");
                                    MySoundBank.PlayCue("click");
                                    Music.Resume();
                                    A_Pressed = true;
                                }
                            }
                        }

                        if (Reveal.Stage == 3)
                        {
                            if (Reveal.Counter > 0f)
                            {
                                Reveal.Counter--;
                                if (Reveal.Counter == 0f)
                                {
                                    Reveal.Stage = 4;
                                    Reveal.Counter_Max = Reveal.Short;
                                    MySoundBank.PlayCue("slide");
                                }
                            }
                        }
                        else if (Reveal.Stage == 4)
                        {
                            // On the failed path Counter_Max is still the stage 0 value, so the
                            // picture leaves in 10 frames; on success it is Short, 30 frames. A
                            // success round always ends in Init_Level, which gives a new reveal.
                            if (Reveal.Counter < Reveal.Counter_Max)
                            {
                                Reveal.Counter++;
                                if (Reveal.Counter == Reveal.Counter_Max)
                                {
                                    if (Reveal.Failed)
                                    {
                                        // Failure returns to code entry: Reveal goes inactive, and
                                        // the emptied Button list matches My_Combo.Number of 0.
                                        Reveal.Active = false;
                                        Reveal.Stage = 0;
                                        Reveal.Counter = 0f;
                                        Button = new List<button>();
                                    }
                                    else
                                    {
                                        Reveal.Stage = 5;
                                        // Only the first find of a scroll unlocks it and plays the
                                        // unlock burst, which ends by requesting a save; a repeat
                                        // find just shows the scroll.
                                        if (!Unlocked[Reveal.Scroll])
                                        {
                                            Unlocked[Reveal.Scroll] = true;
                                            Unlock.Active = true;
                                            Unlock.Stage = 0;
                                            Unlock.Counter = 0f;
                                        }
                                    }
                                }
                            }
                        }
                        else if (Reveal.Stage == 5)
                        {
                            // Same release rule as the title menu, on the horizontal axis: stick X
                            // must return to exactly 0.
                            if (Control.DPad.Left == ButtonState.Released && Control.DPad.Right == ButtonState.Released && Control.ThumbSticks.Left.X == 0f) Move_Pressed = false;

                            if (Control.DPad.Left == ButtonState.Pressed || Control.ThumbSticks.Left.X < 0f)
                            {
                                if (!Move_Pressed)
                                {
                                    Ending--;
                                    if (Ending < 0) Ending = 3;
                                    Move_Pressed = true;
                                    MySoundBank.PlayCue("nav");
                                }
                            }
                            else if (Control.DPad.Right == ButtonState.Pressed || Control.ThumbSticks.Left.X > 0f)
                            {
                                if (!Move_Pressed)
                                {
                                    Ending++;
                                    if (Ending > 3) Ending = 0;
                                    Move_Pressed = true;
                                    MySoundBank.PlayCue("nav");
                                }
                            }

                            if (Control.Buttons.A == ButtonState.Released) A_Pressed = false;
                            if (Control.Buttons.A == ButtonState.Pressed)
                            {
                                // Continue waits for the unlock burst and its save, then fades
                                // into Play again, where Init_Level starts a fresh round.
                                if (!A_Pressed && !Unlock.Active && SaveGameRequested == 0)
                                {
                                    FadeTo(state.Play);
                                    MySoundBank.PlayCue("click");
                                    A_Pressed = true;
                                }
                            }
                        }
                    }
                }

                // Particles, the unlock burst and button pop-ins advance only here, so all of them
                // freeze while paused.
                Star_Move();
                Unlock_Move();
                Button_Move();

                Pulse += 0.1f;
                if (Pulse >= 360f) Pulse -= 360f;

                // Each shake frame picks a fresh offset from GetRandomFloat(-3, 3) per axis; when
                // the counter runs out the offset returns to zero.
                if (Shake_Counter > 0)
                {
                    Shake_Counter--;
                    Shake = new Vector2(MyMath.GetRandomFloat(-3f, 3f), MyMath.GetRandomFloat(-3f, 3f));
                }
                else Shake = Vector2.Zero;
            }

            if (Control.Buttons.Back == ButtonState.Released) Back_Pressed = false;
            // Back, even while paused, queues a two-button box titled WARNING; Error_Show matches
            // that title and returns to the title screen when the second button (index 1) is
            // chosen.
            if (Control.Buttons.Back == ButtonState.Pressed && !Back_Pressed)
            {
                Error_Call((PlayerIndex)Primary_Pad, "WARNING", "QUIT GAME?", new List<string> { "Keep Playing", "Return To Title Screen" }, MessageBoxIcon.Warning);
                MySoundBank.PlayCue("click");
                Back_Pressed = true;
            }
        }

        /// <summary>
        /// Draws the round by reveal stage when not paused, or the video pause screen for a Start
        /// pause; a Guide-caused pause draws nothing here.
        /// </summary>
        void Play_Draw()
        {
            if (!Pause)
            {
                spriteBatch.Draw(image_stage, Vector2.Zero, Color.White);

                if (Reveal.Active)
                {
                    if (Reveal.Stage == 0)
                    {
                        spriteBatch.Draw(image_help, new Vector2(640f, 72f), null, Color.White, 0f, new Vector2(image_help.Width / 2, 0f), 1f, SpriteEffects.None, 0f);
                        Button_Draw();
                        // The picture drops from y -360 to the centre across stage 0, and a
                        // failure message slides down with it at RevealX.
                        spriteBatch.Draw(Reveal.Image, new Vector2(640f, MathHelper.Lerp(-360f, 360f, Reveal.Counter / Reveal.Counter_Max)), null, Color.White, 0f, new Vector2(Reveal.Image.Width / 2, Reveal.Image.Height / 2), 1f, SpriteEffects.None, 0f);
                        if (Reveal.Failed)
                            spriteBatch.Draw(Reveal.Message, new Vector2(Reveal.RevealX, MathHelper.Lerp(-360f, 360f, Reveal.Counter / Reveal.Counter_Max)), null, Color.White, 0f, new Vector2(0f, Reveal.Message.Height / 2), 1f, SpriteEffects.None, 0f);
                    }
                    else if (Reveal.Stage == 1)
                    {
                        spriteBatch.Draw(Reveal.Image, new Vector2(640f, 360f), null, Color.White, 0f, new Vector2(Reveal.Image.Width / 2, Reveal.Image.Height / 2), 1f, SpriteEffects.None, 0f);
                    }
                    else if (Reveal.Stage == 2)
                    {
                        spriteBatch.Draw(Reveal.Image, new Vector2(640f, 360f), null, Color.White, 0f, new Vector2(Reveal.Image.Width / 2, Reveal.Image.Height / 2), 1f, SpriteEffects.None, 0f);
                        if (!Reveal.Failed)
                        {
                            Texture2D scroll = image_scroll[Reveal.Scroll];
                            // The scroll rises from just below the bottom edge, at 720 plus half
                            // its height, to the centre.
                            spriteBatch.Draw(scroll, new Vector2(640f, MathHelper.Lerp(720 + scroll.Height / 2, 360f, Reveal.Counter / Reveal.Counter_Max)), null, Color.White, 0f, new Vector2(scroll.Width / 2, scroll.Height / 2), 1f, SpriteEffects.None, 0f);
                        }
                        else
                        {
                            spriteBatch.Draw(Reveal.Message, new Vector2(Reveal.RevealX, 360f), null, Color.White, 0f, new Vector2(0f, Reveal.Message.Height / 2), 1f, SpriteEffects.None, 0f);
                            spriteBatch.Draw(image_continue, new Vector2(640 - image_continue.Width / 2, 648 - image_continue.Height), null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        }
                    }
                    else if (Reveal.Stage == 3)
                    {
                        spriteBatch.Draw(Reveal.Image, new Vector2(640f, 360f), null, Color.White, 0f, new Vector2(Reveal.Image.Width / 2, Reveal.Image.Height / 2), 1f, SpriteEffects.None, 0f);
                        if (!Reveal.Failed)
                            spriteBatch.Draw(image_scroll[Reveal.Scroll], new Vector2(640f, 360f), null, Color.White, 0f, new Vector2(image_scroll[Reveal.Scroll].Width / 2, image_scroll[Reveal.Scroll].Height / 2), 1f, SpriteEffects.None, 0f);
                    }
                    else if (Reveal.Stage == 4)
                    {
                        if (Reveal.Failed)
                        {
                            spriteBatch.Draw(image_help, new Vector2(640f, 72f), null, Color.White, 0f, new Vector2(image_help.Width / 2, 0f), 1f, SpriteEffects.None, 0f);
                            Button_Draw();
                        }
                        // The picture leaves upward from the centre to y -360, while on success
                        // the scroll stays in place over it.
                        spriteBatch.Draw(Reveal.Image, new Vector2(640f, MathHelper.Lerp(360f, -360f, Reveal.Counter / Reveal.Counter_Max)), null, Color.White, 0f, new Vector2(Reveal.Image.Width / 2, Reveal.Image.Height / 2), 1f, SpriteEffects.None, 0f);
                        if (!Reveal.Failed)
                            spriteBatch.Draw(image_scroll[Reveal.Scroll], new Vector2(640f, 360f), null, Color.White, 0f, new Vector2(image_scroll[Reveal.Scroll].Width / 2, image_scroll[Reveal.Scroll].Height / 2), 1f, SpriteEffects.None, 0f);
                    }
                    else if (Reveal.Stage == 5)
                    {
                        if (Reveal.Failed)
                        {
                            spriteBatch.Draw(image_help, new Vector2(640f, 72f), null, Color.White, 0f, new Vector2(image_help.Width / 2, 0f), 1f, SpriteEffects.None, 0f);
                            Button_Draw();
                        }
                        else
                        {
                            // Stage 5 shows the scroll with the chosen ending and two arrows
                            // bobbing in opposite directions, all moved by the unlock shake.
                            spriteBatch.Draw(image_scroll[Reveal.Scroll], new Vector2(640f, 360f) + Shake, null, Color.White, 0f, new Vector2(image_scroll[Reveal.Scroll].Width / 2, image_scroll[Reveal.Scroll].Height / 2), 1f, SpriteEffects.None, 0f);
                            spriteBatch.Draw(image_end[Ending], new Vector2(665f, 450f) + Shake, null, Color.White, 0f, new Vector2(0f, image_end[Ending].Height / 2), 1f, SpriteEffects.None, 0f);
                            spriteBatch.Draw(image_arrow, new Vector2(650 - image_arrow.Width / 2 + (float)Math.Sin(Pulse) * 3f, 450f) + Shake, null, Color.White, 0f, new Vector2(image_arrow.Width / 2, image_arrow.Height / 2), 1f, SpriteEffects.None, 0f);
                            spriteBatch.Draw(image_arrow, new Vector2(665 + image_end[Ending].Width + 15 + image_arrow.Width / 2 + (float)Math.Sin(-Pulse) * 3f, 450f) + Shake, null, Color.White, 0f, new Vector2(image_arrow.Width / 2, image_arrow.Height / 2), 1f, SpriteEffects.FlipHorizontally, 0f);
                            if (!Unlock.Active && SaveGameRequested == 0)
                                spriteBatch.Draw(image_continue, new Vector2(640 - image_continue.Width / 2, 648 - image_continue.Height) + Shake, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        }
                    }

                    // The continue hint appears when four presses are in, the last button has
                    // settled and the reveal is waiting for A.
                    if (My_Combo.Number == 4 && Button[3].Counter == Button[3].Counter_Max && Reveal.Wait)
                        spriteBatch.Draw(image_continue, new Vector2(640 - image_continue.Width / 2, 648 - image_continue.Height) + Shake, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }
                else
                {
                    spriteBatch.Draw(image_help, new Vector2(640f, 72f), null, Color.White, 0f, new Vector2(image_help.Width / 2, 0f), 1f, SpriteEffects.None, 0f);
                    Button_Draw();

                    // Two stacked bars explain the trial limit and that A buys the game, matching
                    // the A handling in Play_Nav.
                    if (Guide.IsTrialMode && Number_Unlocked >= 15)
                    {
                        spriteBatch.Draw(image_mirovia_bar, new Vector2(640f, 360 - image_mirovia_bar.Height / 2), null, Color.White, 0f, new Vector2(image_mirovia_bar.Width / 2, image_mirovia_bar.Height / 2), 1f, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(Font, "YOU MAY ONLY UNLOCK 15 FORTUNES IN THE TRIAL MODE", new Vector2(640f, 360 - image_mirovia_bar.Height / 2), Color.Black, 0f, new Vector2(Font.MeasureString("YOU MAY ONLY UNLOCK 15 FORTUNES IN THE TRIAL MODE").X / 2f, Font.MeasureString("0").Y / 2f), 1f, SpriteEffects.None, 0f);
                        spriteBatch.Draw(image_mirovia_bar, new Vector2(640f, 360 + image_mirovia_bar.Height / 2), null, Color.White, 0f, new Vector2(image_mirovia_bar.Width / 2, image_mirovia_bar.Height / 2), 1f, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(Font, "PRESS [A] TO BUY THE GAME AND UNLOCK THE REST", new Vector2(640f, 360 + image_mirovia_bar.Height / 2), Color.Black, 0f, new Vector2(Font.MeasureString("PRESS [A] TO BUY THE GAME AND UNLOCK THE REST").X / 2f, Font.MeasureString("0").Y / 2f), 1f, SpriteEffects.None, 0f);
                    }
                }

                Unlock_Draw();
                Star_Draw();

                spriteBatch.Draw(image_control_back, new Vector2(128f, 648 - image_control_back.Height / 2), null, Color.White, 0f, new Vector2(0f, image_control_back.Height / 2), 1f, SpriteEffects.None, 0f);
                spriteBatch.DrawString(Font, "EXIT", new Vector2(128 + image_control_back.Width + 5, 648 - image_control_back.Height / 2 + 2), Color.Black, 0f, new Vector2(0f, Font.MeasureString("0").Y / 2f), 0.75f, SpriteEffects.None, 0f);
            }
            else if (!Guide_Paused)
            {
                // A new frame is fetched only while the video is not stopped; otherwise the last
                // frame is reused.
                if (player.State != MediaState.Stopped) videoTexture = player.GetTexture();
                if (videoTexture != null)
                    spriteBatch.Draw(videoTexture, new Vector2(640f, 360f), null, Color.White, 0f, new Vector2(videoTexture.Width / 2, videoTexture.Height / 2), 1f, SpriteEffects.None, 0f);

                spriteBatch.Draw(image_mirovia_bar, new Vector2(640 - image_mirovia_bar.Width / 2, 360 + videoTexture.Height / 2 - image_mirovia_bar.Height / 2), Color.White);
                if (Pause_Counter < 15)
                    spriteBatch.DrawString(Font, "PAUSE", new Vector2(640f - Font.MeasureString("PAUSE").X / 2f, 360 + videoTexture.Height / 2 - Font.MeasureString("0").Y / 2f + 2f), Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

                spriteBatch.Draw(image_control_b, new Vector2(1152 - image_control_b.Width, 360 + videoTexture.Height / 2 - image_control_b.Height / 2), Color.White);
                spriteBatch.DrawString(Font, "RETURN TO GAME", new Vector2(1152 - image_control_b.Width - 5 - Font.MeasureString("RETURN TO GAME").X, 360 + videoTexture.Height / 2 - Font.MeasureString("0").Y / 2f + 2f), Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                spriteBatch.Draw(image_control_back, new Vector2(128f, 360 + videoTexture.Height / 2 - image_control_back.Height / 2), Color.White);
                spriteBatch.DrawString(Font, "QUIT GAME", new Vector2(128 + image_control_back.Width + 5, 360 + videoTexture.Height / 2 - Font.MeasureString("0").Y / 2f + 2f), Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

                spriteBatch.Draw(image_video_title, new Vector2(640f, 360 - videoTexture.Height / 2), null, Color.White, 0f, new Vector2(image_video_title.Width / 2, image_video_title.Height / 2), 1f, SpriteEffects.None, 0f);
                spriteBatch.Draw(image_control_a, new Vector2(640 - videoTexture.Width / 2, 360 - videoTexture.Height / 2), null, Color.White, 0f, new Vector2(image_control_a.Width / 2, image_control_a.Height / 2), 1f, SpriteEffects.None, 0f);

                if (player.Volume == 0f)
                    spriteBatch.Draw(image_volume0, new Vector2(640 - videoTexture.Width / 2 + image_control_a.Width / 2 + 5, 360 - videoTexture.Height / 2), null, Color.White, 0f, new Vector2(0f, image_volume0.Height / 2), 1f, SpriteEffects.None, 0f);
                else
                    spriteBatch.Draw(image_volume1, new Vector2(640 - videoTexture.Width / 2 + image_control_a.Width / 2 + 5, 360 - videoTexture.Height / 2), null, Color.White, 0f, new Vector2(0f, image_volume1.Height / 2), 1f, SpriteEffects.None, 0f);
            }
        }

        /// <summary>
        /// Adds a sprite for the press in its frame slot and advances Number; on the fourth press
        /// it looks the code up in Combo, arms the reveal and picks its pictures.
        /// </summary>
        void Check_Finished_Combo(int button)
        {
            // Slot x is 640 + (Number - 1.5) * frame width, so the four slots sit centred on 640.
            // Example: a 100 px frame gives 490, 590, 690 and 790.
            Button.Add(new button(image_button[button], new Vector2(640f - image_frame.Width * 1.5f + My_Combo.Number * image_frame.Width, 360f)));
            My_Combo.Number++;

            if (My_Combo.Number != 4) return;

            // Failed stays true unless a stored code matches; the codes are distinct, so at most
            // one can match, and Scroll takes its index.
            Reveal.Failed = true;
            for (int i = 0; i < Combo.Count; i++)
            {
                if (My_Combo.Button[0] == Combo[i].Button[0] && My_Combo.Button[1] == Combo[i].Button[1] && My_Combo.Button[2] == Combo[i].Button[2] && My_Combo.Button[3] == Combo[i].Button[3])
                {
                    Reveal.Failed = false;
                    Reveal.Scroll = i;
                    break;
                }
            }

            Reveal.Active = true;
            Reveal.Wait = true;

            if (!Reveal.Failed)
            {
                // The transition picture depends on the scroll's tier, 0-75, 76-156 or 157 up, the
                // same bounds My_Fortunes_Draw uses to pick blank paper.
                if (Reveal.Scroll <= 75)
                {
                    int pick = MyMath.GetRandomInteger(0, 2);
                    if (pick == 0) Reveal.Image = image_transition[1];
                    else if (pick == 1) Reveal.Image = image_transition[2];
                    else Reveal.Image = image_transition[4];
                }
                else if (Reveal.Scroll <= 156)
                {
                    if (MyMath.GetRandomInteger(0, 1) == 0) Reveal.Image = image_transition[0];
                    else Reveal.Image = image_transition[3];
                }
                else
                {
                    if (MyMath.GetRandomInteger(0, 1) == 0) Reveal.Image = image_transition[6];
                    else Reveal.Image = image_transition[5];
                }
            }
            else
            {
                if (MyMath.GetRandomInteger(0, 1) == 0) Reveal.Image = image_fail_left;
                else Reveal.Image = image_fail_right;

                // fail_right pairs with a random endright message at the left margin (x 128);
                // fail_left pairs with a random endleft message whose right edge sits at x 1152.
                if (Reveal.Image == image_fail_right)
                {
                    Reveal.Message = image_end_right[MyMath.GetRandomInteger(0, image_end_right.Length - 1)];
                    Reveal.RevealX = 128f;
                }
                if (Reveal.Image == image_fail_left)
                {
                    Reveal.Message = image_end_left[MyMath.GetRandomInteger(0, image_end_left.Length - 1)];
                    Reveal.RevealX = 1152 - Reveal.Message.Width;
                }
            }
        }

        /// <summary>
        /// Opens on the first entry with no scroll enlarged and the last ending picture chosen.
        /// </summary>
        void My_Fortunes_Init()
        {
            Selected = 0;
            View_Scroll = false;
            View_Counter = 0f;
            Ending = 3;
        }

        /// <summary>
        /// Moves through all entries, opens or closes the selected one, chooses its ending when it
        /// is open and unlocked, and fades to the title on B or Back.
        /// </summary>
        void My_Fortunes_Nav()
        {
            Control = GamePad.GetState((PlayerIndex)Primary_Pad);
            if (Control.Buttons.A == ButtonState.Released) A_Pressed = false;
            if (Control.Buttons.Start == ButtonState.Released) Start_Pressed = false;
            if (Control.Buttons.B == ButtonState.Released) B_Pressed = false;
            if (Control.Buttons.Back == ButtonState.Released) Back_Pressed = false;

            // The release test ignores stick Y, so a held stick leaves the latch clear and scrolls
            // one entry per frame; stick X counts only while a scroll is open, so its ending
            // changes once per push.
            if (Control.DPad.Up == ButtonState.Released && Control.DPad.Down == ButtonState.Released && Control.DPad.Left == ButtonState.Released && Control.DPad.Right == ButtonState.Released && !(View_Scroll && Control.ThumbSticks.Left.X != 0f))
                Move_Pressed = false;

            if (Control.DPad.Up == ButtonState.Pressed || Control.ThumbSticks.Left.Y > 0f)
            {
                if (!Move_Pressed)
                {
                    Selected--;
                    if (Selected == -1) Selected = Unlocked.Length - 1;
                    Move_Pressed = true;
                    // A held stick plays the nav sound only on every third entry; D-pad steps
                    // always play it.
                    if (Control.ThumbSticks.Left.Y == 0f || Selected % 3 == 0) MySoundBank.PlayCue("nav");
                }
            }
            else if (Control.DPad.Down == ButtonState.Pressed || Control.ThumbSticks.Left.Y < 0f)
            {
                if (!Move_Pressed)
                {
                    Selected++;
                    if (Selected == Unlocked.Length) Selected = 0;
                    Move_Pressed = true;
                    if (Control.ThumbSticks.Left.Y == 0f || Selected % 3 == 0) MySoundBank.PlayCue("nav");
                }
            }

            // Left and right change the ending only for an open, unlocked scroll.
            if (View_Scroll && Unlocked[Selected])
            {
                if (Control.DPad.Left == ButtonState.Pressed || Control.ThumbSticks.Left.X < 0f)
                {
                    if (!Move_Pressed)
                    {
                        Ending--;
                        if (Ending < 0) Ending = 3;
                        Move_Pressed = true;
                        MySoundBank.PlayCue("nav");
                    }
                }
                else if (Control.DPad.Right == ButtonState.Pressed || Control.ThumbSticks.Left.X > 0f)
                {
                    if (!Move_Pressed)
                    {
                        Ending++;
                        if (Ending > 3) Ending = 0;
                        Move_Pressed = true;
                        MySoundBank.PlayCue("nav");
                    }
                }
            }

            // A and Start share both latches, so either one toggles the view once per press.
            if (Control.Buttons.A == ButtonState.Pressed || Control.Buttons.Start == ButtonState.Pressed)
            {
                if (!A_Pressed && !Start_Pressed)
                {
                    View_Scroll = !View_Scroll;
                    A_Pressed = true;
                    Start_Pressed = true;
                    MySoundBank.PlayCue("click");
                }
            }

            if (View_Scroll)
            {
                if (View_Counter < View_Counter_Max) View_Counter++;
            }
            else
            {
                if (View_Counter > 0f) View_Counter--;
            }

            // B and Back likewise share latches, so either fades to the title once.
            if (Control.Buttons.B == ButtonState.Pressed || Control.Buttons.Back == ButtonState.Pressed)
            {
                if (!B_Pressed && !Back_Pressed)
                {
                    FadeTo(state.Title);
                    MySoundBank.PlayCue("click");
                    B_Pressed = true;
                    Back_Pressed = true;
                }
            }

            Pulse += 0.1f;
            if (Pulse >= 360f) Pulse -= 360f;
        }

        /// <summary>
        /// Draws every entry as a small paper 25 px apart around the selection, locked ones as
        /// blank paper by tier, then the selected entry again, enlarged, on top.
        /// </summary>
        void My_Fortunes_Draw()
        {
            spriteBatch.Draw(image_stage, Vector2.Zero, Color.White);

            for (int a = 0; a < Unlocked.Length; a++)
            {
                // y = 360 + (a - Selected) * 25 keeps the selected entry at the centre. Example:
                // with Selected 10, entry 12 sits at y 410.
                Vector2 position = new Vector2(640f, 360 - Selected * 25 + a * 25);
                Texture2D paper;
                if (Unlocked[a]) paper = image_scroll[a];
                else if (a <= 75) paper = image_blank[0];
                else if (a <= 156) paper = image_blank[1];
                else paper = image_blank[2];
                spriteBatch.Draw(paper, position, null, Color.White, 0f, new Vector2(paper.Width / 2, paper.Height / 2), 0.25f, SpriteEffects.None, 0f);
            }

            Texture2D selected;
            if (Unlocked[Selected]) selected = image_scroll[Selected];
            else if (Selected <= 75) selected = image_blank[0];
            else if (Selected <= 156) selected = image_blank[1];
            else selected = image_blank[2];
            // As View_Counter goes from 0 to 10, the selected paper scales from 0.4 to 1 and rises
            // 120 px.
            spriteBatch.Draw(selected, new Vector2(640f, 360 - MathHelper.Lerp(0f, 120f, View_Counter / View_Counter_Max)), null, Color.White, 0f, new Vector2(selected.Width / 2, selected.Height / 2), MathHelper.Lerp(0.4f, 1f, View_Counter / View_Counter_Max), SpriteEffects.None, 0f);

            // The ending chooser shows only once the open animation has finished and the scroll is
            // unlocked.
            if (Unlocked[Selected] && View_Scroll && View_Counter == View_Counter_Max)
            {
                spriteBatch.Draw(image_end[Ending], new Vector2(665f, 330f), null, Color.White, 0f, new Vector2(0f, image_end[Ending].Height / 2), 1f, SpriteEffects.None, 0f);
                spriteBatch.Draw(image_arrow, new Vector2(650 - image_arrow.Width / 2 + (float)Math.Sin(Pulse) * 3f, 330f), null, Color.White, 0f, new Vector2(image_arrow.Width / 2, image_arrow.Height / 2), 1f, SpriteEffects.None, 0f);
                spriteBatch.Draw(image_arrow, new Vector2(665 + image_end[Ending].Width + 15 + image_arrow.Width / 2 + (float)Math.Sin(-Pulse) * 3f, 330f), null, Color.White, 0f, new Vector2(image_arrow.Width / 2, image_arrow.Height / 2), 1f, SpriteEffects.FlipHorizontally, 0f);
            }

            spriteBatch.Draw(image_controls, new Vector2(128f, 648 - image_controls.Height), Color.White);
            // Shown 1-based: Selected 0 reads #1.
            string number = "#" + (Selected + 1).ToString();
            spriteBatch.DrawString(Font, number, new Vector2(128 + image_controls.Width - 25 - Font.MeasureString(number).X, 585f), Color.Yellow, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Each entered button counts up to Counter_Max; on the frame it gets there it bursts 16
        /// stars in its own colour.
        /// </summary>
        void Button_Move()
        {
            for (int a = 0; a < My_Combo.Number; a++)
            {
                if (Button[a].Counter < Button[a].Counter_Max)
                {
                    Button[a].Counter++;
                    if (Button[a].Counter == Button[a].Counter_Max)
                    {
                        // Directions come from MyMath.GetVector at 0, 22.5, ..., 337.5 degrees;
                        // each star starts that direction times half of button 0's width from the
                        // button centre, moves by the direction times 5, and is rotated by the
                        // angle from centre to start.
                        for (int b = 0; b < 16; b++)
                        {
                            Vector2 direction = MyMath.GetVector(MathHelper.ToRadians(b * 22.5f));
                            Vector2 position = Button[a].Position + direction * image_button[0].Width / 2f;
                            float rotation = MyMath.GetAngle(MyMath.PointTo(Button[a].Position, position));
                            // The colour is chosen by matching the sprite's texture against
                            // image_button, in the same A, B, X, Y order as Button_Colour.
                            if (Button[a].Image == image_button[0]) Star.Add(new Particle(image_star, position, direction * 5f, Color.LightGreen, rotation));
                            if (Button[a].Image == image_button[1]) Star.Add(new Particle(image_star, position, direction * 5f, Color.LightCoral, rotation));
                            if (Button[a].Image == image_button[2]) Star.Add(new Particle(image_star, position, direction * 5f, Color.LightBlue, rotation));
                            if (Button[a].Image == image_button[3]) Star.Add(new Particle(image_star, position, direction * 5f, Color.Yellow, rotation));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws four empty frames at Check_Finished_Combo's slots, then each entered button fading
        /// in while shrinking from 4x to 1x over its counter.
        /// </summary>
        void Button_Draw()
        {
            for (int a = 0; a < 4; a++)
                spriteBatch.Draw(image_frame, new Vector2(640f - image_frame.Width * 1.5f + a * image_frame.Width, 360f), null, Color.White, 0f, new Vector2(image_frame.Width / 2, image_frame.Height / 2), 1f, SpriteEffects.None, 0f);

            for (int a = 0; a < My_Combo.Number; a++)
                spriteBatch.Draw(Button[a].Image, Button[a].Position, null, Color.White * MathHelper.Lerp(0f, 1f, Button[a].Counter / Button[a].Counter_Max), 0f, new Vector2(Button[a].Image.Width / 2, Button[a].Image.Height / 2), MathHelper.Lerp(4f, 1f, Button[a].Counter / Button[a].Counter_Max), SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Moves each star by its velocity, slows it by 1 percent per frame and removes it when
        /// Life reaches 0; the a-- after RemoveAt keeps the next star from being skipped.
        /// </summary>
        void Star_Move()
        {
            for (int a = 0; a < Star.Count; a++)
            {
                Star[a].Position += Star[a].Direction;
                Star[a].Direction *= 0.99f;
                Star[a].Life--;
                if (Star[a].Life <= 0f)
                {
                    Star.RemoveAt(a);
                    a--;
                }
            }
        }

        /// <summary>
        /// Ends the caller's batch, draws the stars in an additive batch, then reopens a default
        /// batch, so anything drawn afterwards uses default settings.
        /// </summary>
        void Star_Draw()
        {
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            // Rebuilding the colour from R, G and B gives full alpha before the life fade; both
            // alpha and scale fall with Life / Life_Max.
            for (int a = 0; a < Star.Count; a++)
                spriteBatch.Draw(Star[a].Image, Star[a].Position, null, new Color(Star[a].Colour.R, Star[a].Colour.G, Star[a].Colour.B) * MathHelper.Lerp(0f, 1f, Star[a].Life / Star[a].Life_Max), Star[a].Rotation, new Vector2(Star[a].Image.Width / 2, Star[a].Image.Height / 2), MathHelper.Lerp(0f, 1f, Star[a].Life / Star[a].Life_Max), SpriteEffects.None, 0f);
            spriteBatch.End();
            spriteBatch.Begin();
        }

        /// <summary>
        /// Plays the unlock celebration: a 10-frame fade-in, then a shake and a burst of 250
        /// randomly aimed, randomly fast stars, a 60-frame hold, an 11-frame fade-out, and finally
        /// a save request.
        /// </summary>
        void Unlock_Move()
        {
            if (!Unlock.Active) return;

            if (Unlock.Stage == 0)
            {
                Unlock.Counter++;
                if (Unlock.Counter >= 10f)
                {
                    Unlock.Stage = 1;
                    Unlock.Counter = 0f;
                    Shake_Counter = 20;
                    for (int a = 0; a < 250; a++)
                        Star.Add(new Particle(image_star, new Vector2(640f, 360f), MyMath.GetVector(MathHelper.ToRadians(MyMath.GetRandomFloat(0f, 360f))) * MyMath.GetRandomFloat(1f, 25f), MyMath.Color_Pastel(), MathHelper.ToRadians(MyMath.GetRandomFloat(0f, 360f))));
                    MySoundBank.PlayCue("boom");
                }
            }
            else if (Unlock.Stage == 1)
            {
                Unlock.Counter++;
                if (Unlock.Counter >= 60f)
                {
                    Unlock.Stage = 2;
                    Unlock.Counter = 0f;
                }
            }
            else if (Unlock.Stage == 2)
            {
                Unlock.Counter++;
                if (Unlock.Counter > 10f)
                {
                    Unlock.Active = false;
                    // Continue on reveal stage 5 waits for this save to run.
                    SaveGameRequested = 5;
                }
            }
        }

        /// <summary>
        /// Draws the unlock badge for the current stage: growing in from 4x while fading in, held
        /// at full size, then fading out.
        /// </summary>
        void Unlock_Draw()
        {
            if (!Unlock.Active) return;

            if (Unlock.Stage == 0)
                spriteBatch.Draw(image_unlock, new Vector2(640f, 360f), null, Color.White * MathHelper.Lerp(0f, 1f, Unlock.Counter / 10f), 0f, new Vector2(image_unlock.Width / 2, image_unlock.Height / 2), MathHelper.Lerp(4f, 1f, Unlock.Counter / 10f), SpriteEffects.None, 0f);
            if (Unlock.Stage == 1)
                spriteBatch.Draw(image_unlock, new Vector2(640f, 360f), null, Color.White, 0f, new Vector2(image_unlock.Width / 2, image_unlock.Height / 2), 1f, SpriteEffects.None, 0f);
            if (Unlock.Stage == 2)
                spriteBatch.Draw(image_unlock, new Vector2(640f, 360f), null, Color.White * MathHelper.Lerp(1f, 0f, Unlock.Counter / 10f), 0f, new Vector2(image_unlock.Width / 2, image_unlock.Height / 2), 1f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Lists the four button shortcuts Title_Nav handles, 40 px apart from y 400, with the
        /// music label showing its state.
        /// </summary>
        void Draw_Main_Menu_Short()
        {
            int icon_x = 790;
            int text_x = icon_x + 30;
            int spacing = 40;
            int top = 400;

            spriteBatch.Draw(image_control_a, new Vector2(icon_x, top), null, Color.White, 0f, new Vector2(image_control_a.Width / 2, image_control_a.Height / 2), 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Font, "Play", new Vector2(text_x, top), Text_Color, 0f, new Vector2(0f, Font.MeasureString("0").Y / 2f), 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(image_control_x, new Vector2(icon_x, top + spacing), null, Color.White, 0f, new Vector2(image_control_a.Width / 2, image_control_a.Height / 2), 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Font, "My Fortunes", new Vector2(text_x, top + spacing), Text_Color, 0f, new Vector2(0f, Font.MeasureString("0").Y / 2f), 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(image_control_y, new Vector2(icon_x, top + spacing * 2), null, Color.White, 0f, new Vector2(image_control_x.Width / 2, image_control_x.Height / 2), 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(Font, "Bluefinch Studio", new Vector2(text_x, top + spacing * 2), Text_Color, 0f, new Vector2(0f, Font.MeasureString("0").Y / 2f), 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(image_control_b, new Vector2(icon_x, top + spacing * 3), null, Color.White, 0f, new Vector2(image_control_b.Width / 2, image_control_b.Height / 2), 1f, SpriteEffects.None, 0f);
            if (Music_Is_On)
                spriteBatch.DrawString(Font, "Music (on)", new Vector2(text_x, top + spacing * 3), Text_Color, 0f, new Vector2(0f, Font.MeasureString("0").Y / 2f), 1f, SpriteEffects.None, 0f);
            else
                spriteBatch.DrawString(Font, "Music (off)", new Vector2(text_x, top + spacing * 3), Text_Color, 0f, new Vector2(0f, Font.MeasureString("0").Y / 2f), 1f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Uses the same item count as Title_Nav's wrap, so the cursor stays on a drawn row; the
        /// pointer bobs with Math.Sin(Pulse).
        /// </summary>
        void Draw_Main_Menu_Long()
        {
            int left = 300;
            int spacing = 40;
            int top = 360;
            int count;
            if (Guide.IsTrialMode) count = Menu_Items.Length;
            else count = Menu_Items.Length - 1;

            for (int e = 0; e < count; e++)
            {
                if (Menu_Items[e] == "Music")
                {
                    if (Music_Is_On)
                        spriteBatch.DrawString(Font, Menu_Items[e] + " (on)", new Vector2(left, e * spacing + top), Text_Color, 0f, new Vector2(0f, Font.MeasureString("0").Y / 2f), 1f, SpriteEffects.None, 0f);
                    else
                        spriteBatch.DrawString(Font, Menu_Items[e] + " (off)", new Vector2(left, e * spacing + top), Text_Color, 0f, new Vector2(0f, Font.MeasureString("0").Y / 2f), 1f, SpriteEffects.None, 0f);
                }
                else
                    spriteBatch.DrawString(Font, Menu_Items[e], new Vector2(left, e * spacing + top), Text_Color, 0f, new Vector2(0f, Font.MeasureString("0").Y / 2f), 1f, SpriteEffects.None, 0f);

                if (e == Menu_Selection)
                    spriteBatch.Draw(image_menu_pointer, new Vector2(left - image_menu_pointer.Width - 5 + (float)Math.Sin(Pulse), e * spacing + top - image_menu_pointer.Height / 2), Color.White);
            }
        }

        /// <summary>
        /// Only records the target and starts closing the doors; FadeScreen performs the switch.
        /// </summary>
        void FadeTo(state next_state)
        {
            TargetState = next_state;
            Fade_Target = Fade_Speed;
        }

        /// <summary>
        /// Advances the door transition one step per Draw: close to Fade_Speed, switch State and
        /// run its Init, hold 10 frames, then reopen. Example: FadeTo gives 15 closing steps, 10
        /// held, and 15 opening, with the slide sound at the start of each move.
        /// </summary>
        void FadeScreen()
        {
            // The transition freezes while a save is pending, so a screen switch waits for the
            // save.
            if (SaveGameRequested != 0) return;

            if (Fade_Delay > 0)
            {
                Fade_Delay--;
            }
            else if (Fade < Fade_Target)
            {
                if (Fade == 0) MySoundBank.PlayCue("slide");
                Fade++;
                if (Fade >= Fade_Target)
                {
                    Fade = Fade_Target;
                    State = TargetState;
                    // Init runs while the doors are shut, so the new screen is reset before it is
                    // seen.
                    if (State == state.ZoomScroll) MIROVIA_Init();
                    if (State == state.Title) Init_Title();
                    if (State == state.Play) Init_Level();
                    if (State == state.My_Fortunes) My_Fortunes_Init();
                    // With Fade_Target at 0, later calls open the doors once Fade_Delay's pause
                    // runs out.
                    Fade_Target = 0;
                    Fade_Delay = 10;
                }
            }
            else
            {
                if (Fade == Fade_Speed) MySoundBank.PlayCue("slide");
                Fade--;
                if (Fade <= Fade_Target) Fade = Fade_Target;
            }
        }

        /// <summary>
        /// Records whether the music was already paused, so UnPause_Game leaves music paused by a
        /// failed reveal silent.
        /// </summary>
        void Pause_Game()
        {
            Music_Was_Paused = Music.IsPaused;
            if (Music.IsPlaying) Music.Pause();
            Pause = true;
        }

        /// <summary>
        /// Resumes the music only if this pause stopped it, clears both pause flags and stops the
        /// video.
        /// </summary>
        void UnPause_Game()
        {
            if (Music.IsPaused && !Music_Was_Paused) Music.Resume();
            Pause = false;
            Guide_Paused = false;
            player.Stop();
        }

        /// <summary>
        /// Queues a message box; Update skips screen handlers while Error.Show is set, and
        /// Error_Show opens it once the Guide is free.
        /// </summary>
        void Error_Call(PlayerIndex player, string title, string text, List<string> buttons, MessageBoxIcon icon)
        {
            Error.Player = player;
            Error.Show = true;
            Error.Requested = true;
            Error.Title = title;
            Error.Text = text;
            Error.Buttons = buttons;
            Error.Icon = icon;
        }

        /// <summary>
        /// Opens the queued box when the Guide is hidden, then on completion acts on it according
        /// to Title and clears Show, letting handlers run again.
        /// </summary>
        void Error_Show()
        {
            if (!Error.Show) return;

            if (!Guide.IsVisible && Error.Requested)
            {
                try
                {
                    // Every box is shown with the Alert icon, whatever Error.Icon holds; a throw
                    // from a busy Guide leaves Requested set and it is retried next frame.
                    Error.Result = Guide.BeginShowMessageBox(Error.Player, Error.Title, Error.Text, Error.Buttons, 0, MessageBoxIcon.Alert, null, null);
                    Error.Requested = false;
                }
                catch
                {
                }
            }

            // Result is read only after Requested has been cleared, which happens only once
            // BeginShowMessageBox has returned.
            if (!Error.Requested && Error.Result.IsCompleted)
            {
                if (Error.Title == "WARNING")
                {
                    int? choice = Guide.EndShowMessageBox(Error.Result);
                    if (choice.HasValue && choice.Value == 1)
                    {
                        player.Stop();
                        FadeTo(state.Title);
                    }
                }
                else if (Error.Title == "Select Storage Device" || Error.Title == "Memory Unit Removed")
                {
                    // These titles mark storage as unbound so Check_Profile starts LoadData over;
                    // Memory Unit Removed also sets No_Load, which hides the LOADING bar.
                    if (Error.Title == "Memory Unit Removed") Error.No_Load = true;
                    DataLoaded = false;
                    StorageDeviceSelected = false;
                }
                else Guide.EndShowMessageBox(Error.Result);

                Error.Show = false;
            }
        }

        /// <summary>
        /// Writes Unlocked to the save file, blocking while the container opens; any exception
        /// queues a Save Failed box.
        /// </summary>
        void SaveData()
        {
            try
            {
                // WaitOne blocks the update until the container is open.
                IAsyncResult result = Storage_Device.BeginOpenContainer(File_Name, null, null);
                result.AsyncWaitHandle.WaitOne();
                using StorageContainer container = Storage_Device.EndOpenContainer(result);
                result.AsyncWaitHandle.Close();

                string filename = File_Name + ".sav";
                // The old file is deleted before writing, so a failed save can leave no file; the
                // player is told that it failed.
                if (container.FileExists(filename)) container.DeleteFile(filename);

                using Stream stream = container.CreateFile(filename);
                // Save_Set fills savegamedata just before serializing, so the file holds the
                // current Unlocked.
                XmlSerializer serializer = new XmlSerializer(typeof(SaveGameData));
                Save_Set();
                serializer.Serialize(stream, savegamedata);
            }
            catch
            {
                Error_Call((PlayerIndex)Primary_Pad, "Save Failed", "Your progress could not be saved to your Storage Device", new List<string> { "Ok" }, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Check_Profile calls this each frame until DataLoaded. The first call opens the storage
        /// selector and later calls wait for it; then it opens the container and either creates an
        /// empty save for a new player or reads the existing one into Unlocked.
        /// </summary>
        void LoadData()
        {
            try
            {
                if (!StorageDeviceSelected)
                {
                    Selector_Result = StorageDevice.BeginShowSelector((PlayerIndex)Primary_Pad, null, null);
                    StorageDeviceSelected = true;
                }
                else if (Selector_Result.IsCompleted)
                {
                    // EndShowSelector runs only while no device is held; a device kept from before
                    // is reused.
                    if (Storage_Device == null) Storage_Device = StorageDevice.EndShowSelector(Selector_Result);

                    Container_Result = Storage_Device.BeginOpenContainer(File_Name, null, null);
                    Container_Result.AsyncWaitHandle.WaitOne();
                    Storage_Container = Storage_Device.EndOpenContainer(Container_Result);
                    Container_Result.AsyncWaitHandle.Close();

                    string filename = File_Name + ".sav";
                    // New player: an empty file is created, unlocks are cleared, and a full save
                    // is scheduled 30 frames on so the file gets real contents.
                    if (!Storage_Container.FileExists(filename))
                    {
                        Storage_Container.CreateFile(filename).Close();
                        Create_Set();
                        SaveGameRequested = 30;
                        Storage_Container.Dispose();
                        DataLoaded = true;
                        return;
                    }

                    using Stream stream = Storage_Container.OpenFile(filename, FileMode.Open);
                    XmlSerializer serializer = new XmlSerializer(typeof(SaveGameData));
                    savegamedata = (SaveGameData)serializer.Deserialize(stream);
                    // Load_Set runs inside the try, so a saved array shorter than Unlocked ends in
                    // the Save Corrupt message.
                    Load_Set();
                    stream.Close();
                    Storage_Container.Dispose();
                    DataLoaded = true;
                }
            }
            catch
            {
                // The message shows how far loading got: no container requested yet, no container
                // opened, or a failed read. Each case then returns to Press Start.
                if (Storage_Container != null) Storage_Container.Dispose();
                if (Container_Result == null)
                    Error_Call((PlayerIndex)Primary_Pad, "Load Cancelled", "A Storage Device is required to play this game", new List<string> { "Ok" }, MessageBoxIcon.Warning);
                else if (Storage_Container == null)
                    Error_Call((PlayerIndex)Primary_Pad, "Load Interrupted", "The Storage Device was removed while loading", new List<string> { "Ok" }, MessageBoxIcon.Warning);
                else
                    Error_Call((PlayerIndex)Primary_Pad, "Save Corrupt", "Your SAVE file may have become corrupted.  Return to the Dashboard and delete " + File_Name + " from your Storage Device", new List<string> { "Ok" }, MessageBoxIcon.Warning);

                Press_Start = true;
                FadeTo(state.Title);
            }
        }

        /// <summary>
        /// Clears every unlock, for a new profile or a new save.
        /// </summary>
        void Create_Set()
        {
            for (int a = 0; a < Unlocked.Length; a++) Unlocked[a] = false;
        }

        /// <summary>
        /// Copies the loaded flags in; the index runs over Unlocked's length.
        /// </summary>
        void Load_Set()
        {
            for (int a = 0; a < Unlocked.Length; a++) Unlocked[a] = savegamedata.Unlocked[a];
        }

        void Save_Set()
        {
            for (int a = 0; a < Unlocked.Length; a++) savegamedata.Unlocked[a] = Unlocked[a];
        }

        /// <summary>
        /// Runs after each screen handler once Start has been pressed. A missing or guest profile
        /// on the primary pad sends the game back to Press Start, an unloaded profile advances
        /// LoadData, and a disconnected device also returns to Press Start.
        /// </summary>
        void Check_Profile()
        {
            if (!Uses_Data || Press_Start || State == state.Load) return;

            SignedInGamer gamer = Gamer.SignedInGamers[(PlayerIndex)Primary_Pad];
            if (gamer == null || gamer.IsGuest)
            {
                Press_Start = true;
                FadeTo(state.Title);
                // Guests get a message; with no profile the sign-in pane is shown instead, one
                // pane with offline profiles allowed.
                if (gamer != null && gamer.IsGuest)
                    Error_Call((PlayerIndex)Primary_Pad, "Guest Profile", "This game cannot be played using a GUEST profile.", new List<string> { "Ok" }, MessageBoxIcon.Warning);
                else
                    Guide.ShowSignIn(1, false);
            }
            else if (!DataLoaded)
            {
                LoadData();
            }
            else if (!Storage_Device.IsConnected)
            {
                Press_Start = true;
                FadeTo(state.Title);
            }
        }

        /// <summary>
        /// Notices the switch out of trial once; resetting Menu_Selection keeps the cursor inside
        /// the shorter full-game menu.
        /// </summary>
        void Check_Trial_Mode()
        {
            if (!Guide.IsTrialMode && !I_Bought_The_Game)
            {
                Menu_Selection = 0;
                I_Bought_The_Game = true;
            }
        }

        public class SaveGameData
        {
            /// <summary>
            /// The 202 matches Unlocked, which Save_Set and Load_Set index in full.
            /// </summary>
            public bool[] Unlocked = new bool[202];
        }
    }
}
