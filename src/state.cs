/*
 * Declares the state enum, a fixed set of six named values numbered zero to five in the order
 * listed.
 */
#region Using

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

#endregion Using

namespace Fortune_Cookies_In_Bed
{
    enum state
    {
        /// <summary>
        /// As the first member, Load equals zero, so it is the default value of any unassigned
        /// state field.
        /// </summary>
        Load,
        Title,
        Play,
        ZoomScroll,
        Splash,
        My_Fortunes
    }
}
