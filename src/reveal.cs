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
    /// State of the cookie-cracking animation that follows a full four-button entry.
    /// </summary>
    public class reveal
    {
        public bool Active;
        /// <summary>
        /// True when the entry matched no combination; it picks the fail images and the shorter
        /// path through the stages.
        /// </summary>
        public bool Failed;
        public bool Wait;
        public Texture2D Image;
        public Texture2D Message;
        public float RevealX;
        /// <summary>
        /// Index into the fortune scrolls and Unlocked, valid only when Failed is false.
        /// </summary>
        public int Scroll;

        public int Stage;
        public float Counter;
        /// <summary>
        /// Frame lengths: Short for the slide stages, Long for the holds.
        /// </summary>
        public float Short = 30;
        public float Long = 60;
        /// <summary>
        /// Length of the first slide in stage 0; later slides set it from Short.
        /// </summary>
        public float Counter_Max = 10;
    }
}
