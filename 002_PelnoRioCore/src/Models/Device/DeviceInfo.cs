/*
 * Immutable description of a device by manufacturer, model and code name. The constructor throws
 * ArgumentNullException for a null in any of the three, so all are non-null once built.
 */
using System;

namespace PelnoRio.Core.Models.Device
{
    [MvvmCross.Preserve(AllMembers = true)]
    public sealed class DeviceInfo
    {
        public string CodeName { get; }

        public string Manufacturer { get; }

        public string Model { get; }

        public DeviceInfo(string manufacturer, string model, string codeName)
        {
            Manufacturer = manufacturer ?? throw new ArgumentNullException(nameof(manufacturer));
            Model = model ?? throw new ArgumentNullException(nameof(model));
            CodeName = codeName ?? throw new ArgumentNullException(nameof(codeName));
        }
    }
}
