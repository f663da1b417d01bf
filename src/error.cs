/*
 * Holds one queued message box: Error_Call fills it, Error_Show begins it when the Guide is free,
 * reads Result on completion, and picks a follow-up by Title.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

namespace Fortune_Cookies_In_Bed
{
    public class error
    {
        public PlayerIndex Player;
        public bool Show;
        public bool No_Load;
        public bool Requested;
        public IAsyncResult Result;
        public String Title;
        public String Text;
        public List<String> Buttons = new List<String>();
        public MessageBoxIcon Icon;
    }
}
