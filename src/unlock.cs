/*
 * Tracks the unlock celebration: Active while it plays, Stage 0 to 2 for fade-in, hold and
 * fade-out, and Counter for frames within a stage.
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
    public class unlock
    {
        public int Stage;
        public bool Active;
        public float Counter;
    }
}
