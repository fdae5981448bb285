// Stand-in for MvvmCross.Forms (8.x API shape); the library is not served here.
// This file: the presentation attributes a page carries; the Forms presenter reads them to decide
// how the page is shown (plain content page, master/detail slot, modal), optionally wrapped in a
// NavigationPage, and whether the navigation history is cleared first.
using System;

namespace MvvmCross.Forms.Presenters.Attributes
{
    public enum MasterDetailPosition
    {
        Root,
        Master,
        Detail
    }

    [AttributeUsage(AttributeTargets.Class)]
    public abstract class MvxPagePresentationAttribute : Attribute
    {
        public bool WrapInNavigationPage { get; set; }
        public bool NoHistory { get; set; }
    }

    public class MvxContentPagePresentationAttribute : MvxPagePresentationAttribute
    {
    }

    public class MvxModalPresentationAttribute : MvxPagePresentationAttribute
    {
    }

    public class MvxMasterDetailPagePresentationAttribute : MvxPagePresentationAttribute
    {
        public MvxMasterDetailPagePresentationAttribute(MasterDetailPosition position = MasterDetailPosition.Detail)
        {
            Position = position;
        }

        public MasterDetailPosition Position { get; set; }
    }
}
