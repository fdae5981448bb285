/*
 * Supplies the HTTP handler and timeouts for network calls, and creates a fresh handler on every
 * read of HttpMessageHandler.
 */
using System;
using System.Net;
using System.Net.Http;
using Android.OS;
using Xamarin.Android.Net;
using MvvmCross;
using ModernHttpClient;
using PelnoRio.Core.Adapters;
using PelnoRio.Droid.Helpers;

namespace PelnoRio.Droid.Adapters
{
    [Preserve(AllMembers = true)]
    public class NativeHttpAdapter : INativeHttpAdapter
    {
        public HttpMessageHandler HttpMessageHandler
        {
            get
            {
                // When the ApiHelper flag is true, AndroidClientHandler gets separate limits: 20 s
                // to connect and 30 s to read.
                if (ApiHelper.HasNewHttpClientHandler)
                {
                    return new AndroidClientHandler
                    {
                        ConnectTimeout = ServerTimeout,
                        ReadTimeout = MaximumExecutionTime
                    };
                }

                // Otherwise the ModernHttpClient handler is used with gzip and deflate
                // decompression and a single 20 s timeout.
                var httpHandler = new NativeMessageHandler();
                httpHandler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                httpHandler.Timeout = ServerTimeout;
                return httpHandler;
            }
        }

        public TimeSpan ServerTimeout => TimeSpan.FromSeconds(20f);
        public TimeSpan MaximumExecutionTime => TimeSpan.FromSeconds(30f);
    }
}
