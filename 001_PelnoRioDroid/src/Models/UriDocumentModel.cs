/*
 * Presents content behind an Android URI as a local document, taking its name once at construction
 * from a helper that asks the context's content resolver. Each open asks the resolver for a new
 * input stream, and failures are returned as a faulted task so that callers awaiting OpenAsync see
 * them as exceptions.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Android.Content;
using Android.Net;

using PelnoRio.Core.Models;
using PelnoRio.Droid.Helpers;
using Uri = Android.Net.Uri;

namespace PelnoRio.Droid.Models
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class UriDocumentModel : ILocalDocumentModel
    {
        private readonly Context _context;
        private readonly Uri _uri;

        public UriDocumentModel(Context context, Uri uri)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _uri = uri ?? throw new ArgumentNullException(nameof(uri));

            Name = _uri.GetSuggestedFileName(context.ContentResolver);
        }

        public string Name { get; }

        public Task<Stream> OpenAsync()
        {
            try
            {
                return Task.FromResult(_context.ContentResolver.OpenInputStream(_uri));
            }
            catch (Exception ex)
            {
                return Task.FromException<Stream>(ex);
            }
        }
    }
}
