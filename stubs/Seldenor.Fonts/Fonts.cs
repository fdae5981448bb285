// Stand-in for Seldenor.Fonts (the maker's library, not served here): the font family names of the
// fonts it ships (Font Awesome 5 solid and regular, a monospace font) per platform, as Xamarin.Forms
// FontFamily values.
namespace Seldenor.Fonts
{
    public static class Fonts
    {
        public static class XamarinForms
        {
            public const string FA5Regular_iOS = "FontAwesome5Free-Regular";
            public const string FA5Regular_Android = "fa-regular-400.ttf#Font Awesome 5 Free Regular";
            public const string FA5_iOS = "FontAwesome5Free-Solid";
            public const string FA5_Android = "fa-solid-900.ttf#Font Awesome 5 Free Solid";
            public const string Monospace_iOS = "Menlo-Regular";
            public const string Monospace_Android = "monospace";
        }
    }
}
