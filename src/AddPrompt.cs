/*
 * Holds the title screen's rotating advert animation: which image shows, the current phase, a
 * frame counter and a toggle flipped each frame to shake it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

namespace Fortune_Cookies_In_Bed
{
    public class AddPrompt
    {
        public int Stage;
        public int Number;
        public float Counter;
        public bool Shake;
    }
}
