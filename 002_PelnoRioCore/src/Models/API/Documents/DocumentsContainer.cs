/*
 * Immutable value holding a machine INR and, optionally, a report GUID.
 */
using System;
using MvvmCross;

namespace PelnoRio.Core.Models.API.Documents
{
    [Preserve(AllMembers = true)]
    public class DocumentsContainer
    {
        public string MachineInr { get; }

        public Guid ReportGuid { get; }

        public DocumentsContainer(string machineInr, Guid reportGuid)
            : this(machineInr) {
            ReportGuid = reportGuid;
        }

        /// <summary>
        /// Leaves ReportGuid at its default, Guid.Empty; the two-argument constructor chains here.
        /// </summary>
        public DocumentsContainer(string machineInr) {
            MachineInr = machineInr;
        }
    }
}
