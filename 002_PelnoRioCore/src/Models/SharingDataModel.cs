/*
 * Immutable data for a share action: recipient, subject, body and an optional attachment given as
 * a file path plus MIME type.
 */
using System;
using MvvmCross;

namespace PelnoRio.Core.Models
{
    [Preserve(AllMembers = true)]
    public sealed class SharingDataModel
    {
        public string To { get; }
        public string Subject { get; }
        public string Body { get; }
        public string AttachmentFilePath { get; }
        public string AttachmentMimeType { get; }
        /// <summary>
        /// True only when both attachment values are set; the constructor makes that the same as
        /// either one being set.
        /// </summary>
        public bool HasAttachment => AttachmentFilePath != null && AttachmentMimeType != null;

        public SharingDataModel(string to, string subject, string body, string attachmentFilePath, string attachmentMimeType)
        {
            // Attachment path and MIME type must come together or both be null, and either one
            // alone throws ArgumentException. To, Subject and Body are not checked.
            if (attachmentFilePath != null && attachmentMimeType == null)
            {
                throw new ArgumentException("attachmentMimeType must be provided");
            }
            if (attachmentMimeType != null && attachmentFilePath == null)
            {
                throw new ArgumentException("attachmentFilePath must be provided");
            }

            To = to;
            Subject = subject;
            Body = body;
            AttachmentFilePath = attachmentFilePath;
            AttachmentMimeType = attachmentMimeType;
        }
    }
}
