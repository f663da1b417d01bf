/*
 * Holds one entered button sprite at its slot; Counter climbs from 0 to Counter_Max (6) as it
 * fades in and shrinks from 4x, then stars burst.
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
    public class button
    {
        public Texture2D Image;
        public Vector2 Position;
        public float Counter_Max = 6;
        public float Counter;

        public button(Texture2D image, Vector2 position)
        {
            Image = image;
            Position = position;
        }
    }
}
