using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fortune_Cookies_In_Bed
{
    static class MyMath
    {
        public static float GetAngle(Vector2 Vector)
        {
            // Angle is measured clockwise from straight up, since screen Y grows downward; (0,-1)
            // gives 0 and (1,0) gives PI/2.
            return (float)System.Math.Atan2(Vector.X, -Vector.Y);

        }

        public static Vector2 GetVector(float Angle)
        {
            // Inverse of GetAngle: angle 0 gives (0,-1), pointing up the screen.
            return new Vector2((float)System.Math.Sin(Angle), -(float)System.Math.Cos(Angle));
        }

        public static Vector2 PointTo(Vector2 Source, Vector2 Target)
        {
            Target = Target - Source;
            // Source equal to Target leaves a zero vector, and normalizing it yields NaN
            // components.
            Target.Normalize();
            return Target;
        }

        private static System.Random randomize = new System.Random();
        public static int GetRNDInteger(int Min, int Max)
        {
            // Max is inclusive here, unlike Random.Next; GetRNDInteger(1, 3) returns 1, 2 or 3.
            // Max of int.MaxValue overflows.
            return MyMath.RND.Next(Min, Max + 1);
        }

        public static int GetRandomInteger(int Min, int Max)
        {
            return randomize.Next(Min, Max + 1);
        }

        public static double GetRandomDouble()
        {
            return randomize.NextDouble();
        }

        /// <summary>
        /// Fixed seed 1, so GetRNDInteger repeats the same sequence on every run, unlike the
        /// time-seeded generator above.
        /// </summary>
        private static System.Random RND = new System.Random(1);

        public static float GetRandomFloat(float Min, float Max)
        {
            return MathHelper.Lerp(Min, Max, (float)randomize.NextDouble());
        }

        public static float WrapAngle360(float angle)
        {
            // A single correction only: inputs from -360 up to, but not including, 720 end in 0 to
            // 360; anything further stays out of range.
            if (angle < 0)
                angle += 360;
            if (angle >= 360)
                angle -= 360;
            return angle;
        }

        /// <summary>
        /// Turns the currentAngle towards the desiredAngle by an amount.
        /// Angles are assumed to be in radians (not degrees). 
        /// 'Turn' implies the destination will by reached by moving in a particular direction ie it wraps around.
        /// </summary>
        /// <param name="currentAngle">The angle to turn.</param>
        /// <param name="desiredAngle">The angle to turn towards.</param>
        /// <param name="turnSpeed">The amount to turn.</param>
        /// <returns>The angle in radians.</returns>
        public static float Turn(float currentAngle, float desiredAngle, float turnSpeed)
        {
            // Work out the distance between all angles
            float distanceBetween = MathHelper.WrapAngle(desiredAngle - currentAngle);
            // The distanceBetween will be negative or positive indicating which direction to turn
            distanceBetween = MathHelper.Clamp(distanceBetween, -turnSpeed, turnSpeed);
            // Wrap the angle to keep it between -PI and PI (equivalent to -180 and 180 degrees)
            return MathHelper.WrapAngle(currentAngle + distanceBetween);
        }

        public static Color Color_Pastel()
        {
            // Each channel is at least 128, keeping colours light; the upper bound 256 is
            // exclusive, so 255 is the top.
            return new Color(randomize.Next(128, 256), randomize.Next(128, 256), randomize.Next(128, 256));
        }

        public static Color Color_All()
        {
            return new Color(randomize.Next(0, 256), randomize.Next(0, 256), randomize.Next(0, 256));
        }
    }
}
