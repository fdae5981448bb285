using Android.App;
using Android.Content;
using PelnoRio.Core.Localization;

namespace PelnoRio.Droid.Helpers
{
    /// <summary>
    /// Sets up the app's notifications: from API 26 on, notifications need a channel, so the
    /// channel for the background upload of data is created (again, which updates its texts).
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public static class NotificationsHelper
    {
        public const string SyncChannelId = "sync";

        public static void Init()
        {
            if (!ApiHelper.HasNotificationChannels)
                return;

            var manager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            manager.CreateNotificationChannel(new NotificationChannel(SyncChannelId, AppStrings.NotificationChannelSync, NotificationImportance.Low)
            {
                Description = AppStrings.NotificationChannelDescriptionSync
            });
        }
    }
}
