// Stand-in for MvvmCross (core, 8.x API shape); the library is not served here.
// This file: the Mvx static entry point, the linker PreserveAttribute, and the namespaces the
// project imports that have nothing in them yet.
using System;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        // Null until MvxIoCProvider.Initialize() has run (the platform setup does that).
        public static IMvxIoCProvider IoCProvider { get; internal set; }
    }

    // Linker hint on Xamarin; here it only has to exist.
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}

namespace MvvmCross.Core
{
    // Imported by 003 (ExtendedMvxNavigationService.cs) and 001; its setup types come with the
    // platform stand-in. Keeps the namespace in existence until then.
    internal static class NamespaceMarker { }
}

namespace MvvmCross.Logging
{
    // Imported by 002 (SettingsAdapter.cs, ReportItemViewModel.cs) with nothing used from it.
    internal static class NamespaceMarker { }
}

namespace MvvmCross.Presenters.Attributes
{
    // Imported by 003 (MultiPickerPageBase.cs) with nothing used from it.
    internal static class NamespaceMarker { }
}
