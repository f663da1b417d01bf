using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;


namespace Fortune_Cookies_In_Bed
{
    #region Class

    class button
    {
        public Vector2 Position = new Vector2();
        public Texture2D Image;
        public float Counter = 0.0f;
        /// <summary>
        /// Counter runs toward Counter_Max for the button burst timing.
        /// </summary>
        public float Counter_Max = 10;
        public button(Texture2D image, Vector2 position) { this.Image = image; this.Position = position; }

    }

    class ZoomScrollInput
    {
        public bool A_Pressed = false;
        public bool B_Pressed = false;
        public bool Is_Zoomed = false;
        public int Move_Speed = 0;
        public int Image = 0;
        public int Move_Duration = 0;
        public int Move_Amount = 0;
        /// <summary>
        /// Duration_Max and Zoom_Timer_Max cap the move and zoom timers in frames.
        /// </summary>
        public int Duration_Max = 50;
        /// <summary>
        /// Stick scrolling moves twice as fast as the d-pad, 10 against 5.
        /// </summary>
        public int Speed_Dpad = 5;
        public int Speed_LS = 10;
        public float Zoom_Timer = 0;
        public float Scale = 0;
        public float Width = 0;
        public float Zoom_Timer_Max = 20;
    }

    class unlock
    {
        public bool Active = false;
        public int Stage = 0;
        public float Counter = 0;
    }

    class Particle
    {
        public Color Colour = new Color();
        public Texture2D Image;
        public float Life = 0;
        public float Life_Max = 60;
        public float Rotation = 0;
        public Vector2 Position = new Vector2();
        public Vector2 Direction = new Vector2();

        /// <summary>
        /// Life starts full at Life_Max, so a particle can count down from 60.
        /// </summary>
        public Particle(Texture2D image, Vector2 position, Vector2 direction, Color colour, float rotation)
        {
            this.Image = image;
            this.Position = position;
            this.Direction = direction;
            this.Colour = colour;
            this.Rotation = rotation;
            this.Life = Life_Max;
        }
    }

    class combo
    {
        public int Number = 0;
        /// <summary>
        /// Holds up to four button codes in order; Number counts how many have been matched.
        /// </summary>
        public int[] Button = new int[4];
    }

    class error
    {
        public PlayerIndex Player = PlayerIndex.One;
        public bool Requested = false;
        public bool Show = false;
        public bool No_Load = false;
        /// <summary>
        /// Result keeps the pending message box call so it can be finished on a later frame.
        /// </summary>
        public IAsyncResult Result;
        public string Title;
        public string Text;
        public List<string> Buttons;
        public MessageBoxIcon Alert = new MessageBoxIcon();
    }

    class AddPrompt
    {
        public bool Shake = false;
        public int Number = 2;
        public int Stage = 0;
        public float Counter = 0;
    }

    class reveal
    {
        public bool Active = false;
        public bool Wait = false;
        public bool Failed = false;
        public int Stage = 0;
        public int Scroll = 0;
        public float Counter = 0;
        public Texture2D Image;
        public Texture2D Message;
        public float RevealX = 0;
        public float Counter_Max = 10;
        /// <summary>
        /// Short and Long are reveal timings, with Long twice Short.
        /// </summary>
        public float Short = 10;
        public float Long = 20;
    }
}
#endregion Class
