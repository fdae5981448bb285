/*
 * Every timing and exception is written to the log first and only then handed to the Raygun
 * client, which is looked up again on each call. Every method checks for a missing client and then
 * skips Raygun, so nothing here throws for lack of one.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Mindscape.Raygun4Net;
using PelnoRio.Core.Adapters;

namespace PelnoRio.Raygun
{
    /// <summary>
    /// Network and view timings and exception reports go to Raygun (the client MainApplication
    /// initializes), and are written to the log as well. Without an initialized client only the
    /// log gets them.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class RaygunAdapter : INetworkStatsAdapter, IViewStatsAdapter, IExceptionReporterAdapter
    {
        private readonly ILogger<RaygunAdapter> _logger;

        public RaygunAdapter(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.CreateLogger<RaygunAdapter>();
        }

        /// <summary>
        /// This is read on each use, so a client that is initialized after this adapter is created
        /// is still picked up.
        /// </summary>
        private static RaygunClient Client => RaygunClient.Current;

        public void LogNetworkCall(string name, long milliseconds)
        {
            _logger.LogDebug("Network call {Name}: {Milliseconds} ms", name, milliseconds);
            Client?.SendPulseTimingEvent(RaygunPulseEventType.NetworkCall, name, milliseconds);
        }

        public void LogViewLoaded(string name, long milliseconds)
        {
            _logger.LogDebug("View {Name} loaded: {Milliseconds} ms", name, milliseconds);
            Client?.SendPulseTimingEvent(RaygunPulseEventType.ViewLoaded, name, milliseconds);
        }

        public void SetUserInfo(string userId, string userFullName)
        {
            // Without a client the user info is dropped, not kept for a later one.
            if (Client != null)
                Client.UserInfo = new RaygunIdentifierMessage(userId) { FullName = userFullName, IsAnonymous = false };
        }

        public void RemoveUserInfo()
        {
            if (Client != null)
                Client.UserInfo = null;
        }

        public void Log(Exception e, IList<string> tags)
        {
            // Null tags are logged as an empty list, while Raygun gets the tags exactly as passed,
            // null included.
            _logger.LogError(e, "Reported exception [{Tags}]", string.Join(", ", tags ?? Array.Empty<string>()));
            Client?.SendInBackground(e, tags);
        }

        /// <summary>
        /// Casting the array selects the IList overload, so this call does not recurse into itself.
        /// </summary>
        public void Log(Exception e, params string[] tags) => Log(e, (IList<string>)tags);
    }
}
