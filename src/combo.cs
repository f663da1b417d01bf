/*
 * Stores a four-press code, each entry 0 to 3 for A, B, X, Y; Number counts presses entered.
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
    public class combo
    {
        public int[] Button = new int[4];
        public int Number;
    }
}
