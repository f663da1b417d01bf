/*
 * Holds one star particle: Game1 adds Direction to Position each frame, damps it by 0.99, and
 * counts Life down from Life_Max (60), removing it at 0; alpha and scale fade with Life /
 * Life_Max.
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
    public class Particle
    {
        public Texture2D Image;
        public Vector2 Position;
        public Vector2 Direction;
        public Color Colour;
        public float Rotation;
        public float Life_Max = 60;
        public float Life;

        public Particle(Texture2D image, Vector2 position, Vector2 direction, Color colour, float rotation)
        {
            Image = image;
            Position = position;
            Direction = direction;
            Colour = colour;
            Rotation = rotation;
            Life = Life_Max;
        }
    }
}
