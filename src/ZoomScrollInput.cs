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
    /// Carousel state for the studio's other titles.
    /// </summary>
    public class ZoomScrollInput
    {
        public int Image;
        /// <summary>
        /// Width of one thumbnail slot in the strip at the top; Scale is that width over 1280.
        /// </summary>
        public int Width;
        public float Scale;
        public int Move_Speed;
        /// <summary>
        /// Frames left in a slide; each frame it drops by the absolute speed, so the slide ends
        /// exactly at 0 only when Duration_Max divides by the speed (50 by 5 and by 10).
        /// </summary>
        public int Move_Duration;
        public int Move_Amount;
        /// <summary>
        /// Also the pixel spacing between covers in the carousel row.
        /// </summary>
        public int Duration_Max = 50;
        public int Speed_Dpad = 5;
        public int Speed_LS = 10;
        /// <summary>
        /// Frames for the zoom animation; the carousel cannot move while Zoom_Timer is above 0.
        /// </summary>
        public float Zoom_Timer_Max = 15;
        public float Zoom_Timer;
        public bool Is_Zoomed;
        public bool A_Pressed;
        public bool B_Pressed;
    }
}
