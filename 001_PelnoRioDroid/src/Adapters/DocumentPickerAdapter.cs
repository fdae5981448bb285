/*
 * Opens Android's content chooser for one or several images, or the camera through IMediaPicker,
 * and turns the results into ILocalDocumentModel values. The chooser methods start an activity for
 * result and return the Task of a stored TaskCompletionSource. That task finishes only when the
 * host activity passes its OnActivityResult arguments to TryProcessActivityResult, which completes
 * the source and clears it. PickImageAsync and PickDocumentAsync share one pending source and
 * PickDocumentsAsync has its own, so at most one single pick and one multiple pick can be open at
 * once.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using System.Threading.Tasks;
using Android.Graphics;
using AndroidX.Core.Content;
using Microsoft.Extensions.Logging;
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Localization;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using PelnoRio.Droid.Models;
using PelnoRio.Core.Models;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace PelnoRio.Droid.Adapters
{
    [Preserve(AllMembers = true)]
    public class DocumentPickerAdapter : IDocumentPickerAdapter
    {
        #region Private fields & properties
        private readonly LocalizedResources _resources;
        private readonly IMediaPicker _media;
        /// <summary>
        /// Request codes that let TryProcessActivityResult match a result to the call that started
        /// it.
        /// </summary>
        private const int PickImageId = 1;
        private const int PickDocumentId = 2;
        private const int PickMultiImagesId = 3;
        private readonly ILogger<DocumentPickerAdapter> _logger;

        /// <summary>
        /// Pending single pick; non-null from the chooser launch until its result is processed.
        /// </summary>
        private TaskCompletionSource<ILocalDocumentModel> _tcs = null;
        /// <summary>
        /// Pending multiple pick, tracked separately from _tcs.
        /// </summary>
        private TaskCompletionSource<IList<ILocalDocumentModel>> _imagesTcs = null;

        private Java.IO.File _currentPhotoFile;

        private Activity Activity => Platform.CurrentActivity;

        #endregion
        #region Injected Constructor

        public DocumentPickerAdapter(ILocaleAdapter localeAdapter, IMediaPicker media, ILogger<DocumentPickerAdapter> logger)
        {
            _resources = new LocalizedResources(localeAdapter);
            _media = media;
            _logger = logger;
        }

        #endregion

        #region IDocumentPickerAdapter

        public Task<ILocalDocumentModel> PickDocumentAsync()
        {
            // A second call while a result is still outstanding throws instead of replacing the
            // pending task.
            if (_tcs != null)
                throw new InvalidOperationException("Two pickers cannot be shown at the same time");

            var intent = new Intent(Intent.ActionGetContent);
            intent.SetType("image/*");
            intent.AddCategory(Intent.CategoryOpenable);
            
            // If no app can handle the intent, this returns a completed null task without setting
            // _tcs, so a later call is still allowed.
            if (intent.ResolveActivity(Activity.PackageManager) == null)
            {
                _logger.LogError("Cannot pick a document: no activity to handle the intent");
                return Task.FromResult<ILocalDocumentModel>(null);
            }

            _tcs = new TaskCompletionSource<ILocalDocumentModel>();

            // The chooser title comes from a localized resource key, and the request code sends
            // the result back to the single-pick branch.
            Activity.StartActivityForResult(Intent.CreateChooser(intent, _resources["DocumentPickerTitlePickImage"]), PickDocumentId);
            return _tcs.Task;
        }

        public Task<ILocalDocumentModel> PickImageAsync()
        {
            if (_tcs != null)
                throw new InvalidOperationException("Two pickers cannot be shown at the same time");

            var intent = new Intent(Intent.ActionGetContent);
            // This picker is limited to images.
            intent.SetType("image/*");
            intent.AddCategory(Intent.CategoryOpenable);
            
            if (intent.ResolveActivity(Activity.PackageManager) == null)
            {
                _logger.LogError("Cannot pick an image: no activity to handle the intent");
                return Task.FromResult<ILocalDocumentModel>(null);
            }

            // Set only after the handler check passes, as in PickDocumentAsync.
            _tcs = new TaskCompletionSource<ILocalDocumentModel>();

            Activity.StartActivityForResult(Intent.CreateChooser(intent, _resources["DocumentPickerTitlePickImage"]), PickImageId);
            return _tcs.Task;
        }

        public async Task<ILocalDocumentModel> TakePhotoAsync()
        {
            // Null when the user cancels the capture, and this method then returns null as well.
            var taken = await _media.CapturePhotoAsync();
            if (taken is null)
            {
                return null;
            }

            // Polls every 10 ms while the current activity's type is named IntermediateActivity,
            // so the photo is returned only once that activity is no longer current. This method
            // uses neither pending source, so an open picker does not block it.
            while (IntermediateActivityHelper())
            {
                await Task.Delay(10);
            }

            return new MediaFileDocumentModel(taken);
        }

        public Task<IList<ILocalDocumentModel>> PickDocumentsAsync()
        {
            if (_imagesTcs != null)
                throw new InvalidOperationException("Two pickers cannot be shown at the same time");

            var intent = new Intent(Intent.ActionGetContent);
            intent.SetType("image/*");
            intent.AddCategory(Intent.CategoryOpenable);
            // ExtraAllowMultiple lets the picker return several items through ClipData.
            intent.PutExtra(Intent.ExtraAllowMultiple, true);

            if (intent.ResolveActivity(Activity.PackageManager) == null)
            {
                _logger.LogError("Cannot pick multiple documents: no activity to handle the intent");
                return Task.FromResult<IList<ILocalDocumentModel>>(null);
            }

            _imagesTcs = new TaskCompletionSource<IList<ILocalDocumentModel>>();

            Activity.StartActivityForResult(
                Intent.CreateChooser(intent, _resources["DocumentPickerTitlePickImage"]), PickMultiImagesId);
            return _imagesTcs.Task;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns true when the request code belongs to this adapter and a matching pick is
        /// pending. Unknown codes, and results that arrive with nothing pending, both return false
        /// and leave the result to other handlers.
        /// </summary>
        public bool TryProcessActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == PickImageId || requestCode == PickDocumentId)
            {
                if(_tcs is null)
                    return false;

                if (resultCode == Result.Ok && data != null)
                {
                    // A content URI comes first. Failing that, a Bitmap stored under the "data"
                    // extra is used, and any other shape completes with null.
                    if (data.Data != null)
                    {
                        _tcs.SetResult(
                            new UriDocumentModel(Activity.ApplicationContext, data.Data)
                        );
                    }
                    else
                    {
                        if (data.HasExtra("data"))
                        {
                            var bitmap = data.Extras.Get("data") as Bitmap;
                            if (bitmap != null)
                            {
                                _tcs.SetResult(
                                    new BitmapDocumentModel( bitmap )
                                );
                            }
                            else
                            {
                                _tcs.SetResult(null);
                            }
                        }
                        else
                        {
                            _tcs.SetResult(null);
                        }
                    }
                }
                else
                {
                    // Cancelled or failed picks complete with null rather than faulting the task.
                    _tcs.SetResult(null);
                }

                // Cleared after completion so the next pick can start.
                _tcs = null;
                return true;
            }

            else if (requestCode == PickMultiImagesId)
            {
                if(_imagesTcs is null)
                    return false;

                if (resultCode == Result.Ok && data != null)
                {
                    var documents = new List<ILocalDocumentModel>();
                    // Several selections arrive as ClipData with one URI per item, while a single
                    // selection may come only in Data. If neither is present, the result is an
                    // empty list.
                    if (data.ClipData != null)
                    {
                        var clipData = data.ClipData;
                        for (var i = 0; i < clipData.ItemCount; i++)
                        {
                            var path = clipData.GetItemAt(i);
                            documents.Add(new UriDocumentModel(Activity.ApplicationContext, path.Uri));
                        }
                    }
                    else if (data.Data != null)
                    {
                        documents.Add(new UriDocumentModel(Activity.ApplicationContext, data.Data));
                    }

                    _imagesTcs.SetResult(documents);
                }
                else
                {
                    // Cancellation yields null rather than an empty list, so callers must check
                    // for both.
                    _imagesTcs.SetResult(null);
                }

                _imagesTcs = null;
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Compares only the simple type name of the current activity.
        /// </summary>
        internal static bool IntermediateActivityHelper()
            => Platform.CurrentActivity.GetType().Name == "IntermediateActivity";
    }
}
