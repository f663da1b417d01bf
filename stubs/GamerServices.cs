// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices, which MonoGame does not have. The
// console's sign-in, its marketplace and the Guide's system UI are not rebuilt: every pad has a
// signed-in local profile that is no guest and not on LIVE, the game is in trial mode and nothing
// here buys it, and a message box is written to the console and answered from standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { Alert, Warning }

    public enum NotificationPosition { BottomCenter }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public class Gamer
    {
        public static readonly IReadOnlyDictionary<PlayerIndex, SignedInGamer> SignedInGamers =
            Enum.GetValues<PlayerIndex>().ToDictionary(index => index, index => new SignedInGamer());
    }

    public class SignedInGamer : Gamer
    {
        public bool IsGuest { get { return false; } }
        public bool IsSignedInToLive { get { return false; } }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }

    public static class Guide
    {
        static Task<int?> messageBox;

        /// <summary>
        /// True: the game is not bought. Nothing in the program sets it; only a test's own call may.
        /// </summary>
        public static bool IsTrialMode { get; set; } = true;

        public static bool IsVisible { get { return messageBox != null && !messageBox.IsCompleted; } }

        public static NotificationPosition NotificationPosition { get; set; }

        /// <summary>
        /// There is no store here: nothing opens and nothing is bought.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player) { }

        /// <summary>
        /// Every pad is already signed in, so there is nothing to show.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly) { }

        /// <summary>
        /// Writes the box to the console, buttons numbered from 1, and reads the answer from
        /// standard input in the background; a line that is no button's number, or the end of
        /// input, closes it with no choice.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            if (IsVisible) throw new InvalidOperationException("A message box is already showing.");

            List<string> choices = buttons.ToList();
            Console.WriteLine(title);
            Console.WriteLine(text);
            for (int i = 0; i < choices.Count; i++)
                Console.WriteLine((i + 1).ToString() + ". " + choices[i]);

            messageBox = Task.Run(() =>
            {
                int number;
                if (int.TryParse(Console.ReadLine(), out number) && number >= 1 && number <= choices.Count)
                    return (int?)(number - 1);
                return null;
            });
            return messageBox;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }
    }
}
