// Stand-in for Seldenor.FormsKit (the maker's library, not served here): the Entry with an
// underline, a clear or show-password button and a tint colour (drawn by its platform renderer),
// and the platform helpers the pages call.
using Xamarin.Forms;

namespace Seldenor.FormsKit
{
    public class ExtendedEntry : Entry
    {
        public enum ExtendedEntryButton
        {
            None,
            Clear,
            ShowPassword
        }

        public static readonly BindableProperty HasUnderlineProperty =
            BindableProperty.Create(nameof(HasUnderline), typeof(bool), typeof(ExtendedEntry), false);

        public static readonly BindableProperty ButtonProperty =
            BindableProperty.Create(nameof(Button), typeof(ExtendedEntryButton), typeof(ExtendedEntry), ExtendedEntryButton.None);

        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(ExtendedEntry), Color.Default);

        public bool HasUnderline
        {
            get => (bool)GetValue(HasUnderlineProperty);
            set => SetValue(HasUnderlineProperty, value);
        }

        public ExtendedEntryButton Button
        {
            get => (ExtendedEntryButton)GetValue(ButtonProperty);
            set => SetValue(ButtonProperty, value);
        }

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        // The keyboard's return key, the Entry's ReturnType.
        public ReturnType ReturnKeyType
        {
            get => ReturnType;
            set => ReturnType = value;
        }

        // Drops the focus even where the platform keeps it after Return.
        public void ForceUnfocus() => Unfocus();
    }

    public static class DeviceExtensions
    {
        public static bool IsiPhone(this Page page) => Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Phone;

        public static T OnPlatform<T>(this VisualElement element, T iOS, T android) => Device.RuntimePlatform == Device.iOS ? iOS : android;
    }
}
