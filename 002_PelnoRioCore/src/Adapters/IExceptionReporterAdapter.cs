using MvvmCross;
using System;
using System.Collections.Generic;

namespace PelnoRio.Core.Adapters
{
    /// <summary>
    /// Sends exceptions to a report sink and attaches or removes the current user's identity.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IExceptionReporterAdapter
    {
        /// <summary>
        /// Links later reports to this user until RemoveUserInfo is called.
        /// </summary>
        void SetUserInfo(string userId, string userFullName);

        void RemoveUserInfo();

        /// <summary>
        /// Logs an exception to any report sink which is currently available. A report sink can be a webserver, a couchbase-database or simply nothing (release-Version).
        /// </summary>
        /// <param name="e">The exception which is to be logged.</param>
        /// <param name="tags">Additional information for the exception.</param>
        void Log(Exception e, IList<string> tags);

        /// <summary>
        /// Logs an exception to any report sink which is currently available. A report sink can be a webserver, a couchbase-database or simply nothing (release-Version).
        /// </summary>
        /// <param name="e">The exception which is to be logged.</param>
        /// <param name="tags">Additional information for the exception.</param>
        void Log(Exception e, params string[] tags);
    }
}
