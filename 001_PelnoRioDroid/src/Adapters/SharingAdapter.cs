/*
 * Hands URLs, phone numbers, emails, local files and addresses to other Android apps through
 * intents started from the current activity. Most methods first check that some app can handle the
 * intent; if none can, they log an error and return false or a completed task instead of throwing.
 * Local files are exposed as content URIs from FileProvider under the "<package>.fileprovider"
 * authority, which must match a provider declared for the app, or GetUriForFile fails.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;
using AndroidX.Browser.CustomTabs;
using AndroidX.Core.Content;
using Java.IO;
using Microsoft.Extensions.Logging;
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Localization;
using PelnoRio.Core.Models;
using Xamarin.Forms;
using Xamarin.Essentials;
using Application = Android.App.Application;
using Uri = Android.Net.Uri;

namespace PelnoRio.Droid.Adapters
{
    [Preserve(AllMembers = true)]
    public class SharingAdapter : ISharingAdapter
    {
        #region Private properties & fields

        private const string IntentEmailType = "vnd.android.cursor.dir/email";

        private readonly ILogger<SharingAdapter> _logger;

        private Context AppContext => Application.Context;
        
        private Activity Activity => Platform.CurrentActivity;
        
        private string FileProviderAuthority => $"{AppContext.PackageName}.fileprovider";

        #endregion
        #region Injected Constructor

        public SharingAdapter(ILogger<SharingAdapter> logger)
        {
            _logger = logger;
        }
        
        #endregion

        #region ISharingAdapter

        /// <summary>
        /// Opens the URL in a Custom Tab with the app's primary color on the toolbar. There is no
        /// handler check, and the task is already complete when returned.
        /// </summary>
        public Task OpenUrlAsync(string url)
        {
            new CustomTabsIntent
                .Builder()
                .SetToolbarColor(ContextCompat.GetColor(AppContext, Resource.Color.colorPrimary))
                .Build()
                .LaunchUrl(Activity, Uri.Parse(url));
            return Task.CompletedTask;
        }

        public Task OpenPhoneNumberAsync(string phone)
        {
            // ActionDial opens the dialer with the number filled in, for example "tel:5551234",
            // without placing the call.
            var uri = Uri.Parse("tel:" + phone);
            var intent = new Intent(Intent.ActionDial)
                .SetData(uri);

            if (intent.ResolveActivity(Activity.PackageManager) == null)
            {
                _logger.LogError(
                    "Cannot share the phone number: no activity to handle the intent");
                return Task.CompletedTask;
            }

            Activity.StartActivity(intent);
            return Task.CompletedTask;
        }

        public Task<bool> ShareEmail(SharingDataModel model)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.SetType(IntentEmailType);
            // Only non-null fields are added, and the recipient is wrapped in a one-element array
            // because ExtraEmail takes an array of addresses.
            if (model.To != null)
                intent.PutExtra(Intent.ExtraEmail, new[] { model.To });
            if (model.Subject != null)
                intent.PutExtra(Intent.ExtraSubject, model.Subject);
            if (model.Body != null)
                intent.PutExtra(Intent.ExtraText, model.Body);
            if (model.HasAttachment)
            {
                // The attachment path becomes a content URI and is sent as ExtraStream.
                var uri = FileProvider
                    .GetUriForFile(Application.Context, FileProviderAuthority, new File(model.AttachmentFilePath));
                intent.PutExtra(Intent.ExtraStream, uri);
            }

            if (intent.ResolveActivity(Activity.PackageManager) == null)
            {
                _logger.LogError(
                    "Cannot share the email: no activity to handle the intent");
                return Task.FromResult(false);
            }

            // True means the chooser, titled from AppStrings, was started, not that an email was
            // sent.
            Activity.StartActivity(Intent.CreateChooser(intent, AppStrings.SharingAdapterTitleShareEmail));
            return Task.FromResult(true);
        }

        public Task<bool> ShareLocalFileAsync(string filePath)
        {
            var uri = FileProvider
                .GetUriForFile(Application.Context, FileProviderAuthority, new File(filePath));
            // The URI is passed as ExtraStream, with the MIME type reported by the provider.
            var sharingIntent = new Intent(Intent.ActionSend);
            sharingIntent.SetType(AppContext.ContentResolver.GetType(uri) ?? "*/*");
            sharingIntent.PutExtra(Intent.ExtraStream, uri);
            // Grants the receiving app read access to the content URI; without this flag the other
            // app could not open the file.
            sharingIntent.SetFlags(ActivityFlags.GrantReadUriPermission);
            if (sharingIntent.ResolveActivity(Activity.PackageManager) == null)
            {
                _logger.LogError(
                    "Cannot share the file: no activity to handle the intent");
                return Task.FromResult(false);
            }

            Activity.StartActivity(sharingIntent);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Shows the file in whatever app handles its URI, with the same read grant.
        /// </summary>
        public Task<bool> OpenLocalFileAsync(string filePath)
        {
            var uri = FileProvider
                .GetUriForFile(Application.Context, FileProviderAuthority, new File(filePath));
            var intent = new Intent(Intent.ActionView, uri);
            intent.SetFlags(ActivityFlags.GrantReadUriPermission);
            if (intent.ResolveActivity(Activity.PackageManager) == null)
            {
                _logger.LogError(
                    "Cannot view the file: no activity to handle the intent");
                return Task.FromResult(false);
            }

            Activity.StartActivity(intent);
            return Task.FromResult(true);
        }

        public Task OpenAddressAsync(string freeTextAddress)
        {
            // Line breaks are joined with commas so a multi-line address becomes one query; the
            // text is escaped.
            var geoUri = "geo:0,0?q=" + Uri.Encode(freeTextAddress.Replace("\n", ", "));
            // "geo:0,0?q=" asks a maps app to search for the text rather than show fixed
            // coordinates; for example "1 Main St\nSpringfield" becomes "1 Main St, Springfield"
            // before escaping.
            var mapIntent = new Intent(Intent.ActionView, Uri.Parse(geoUri));
            if (mapIntent.ResolveActivity(Activity.PackageManager) == null)
            {
                _logger.LogError(
                    "Cannot open maps: no activity to handle the intent");
                return Task.FromResult(false);
            }

            Activity.StartActivity(mapIntent);
            return Task.FromResult(true);
        }
        #endregion
    }
}
