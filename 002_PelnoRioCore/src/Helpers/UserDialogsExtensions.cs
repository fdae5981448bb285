/*
 * Adds an error-style toast to Acr.UserDialogs: the message shows for 2.5 seconds as white text on
 * a dark red background built from RGB 183, 28, 28 with full opacity.
 */
using MvvmCross;

namespace PelnoRio.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public static class UserDialogsExtensions
    {
        public static void ErrorToast(this Acr.UserDialogs.IUserDialogs self, string message)
        {
            self.Toast(new Acr.UserDialogs.ToastConfig(message)
            {
                Duration = System.TimeSpan.FromSeconds(2.5),
                MessageTextColor = System.Drawing.Color.White,
                BackgroundColor = System.Drawing.Color.FromArgb(183, 28, 28)
            });
        }
    }
}
