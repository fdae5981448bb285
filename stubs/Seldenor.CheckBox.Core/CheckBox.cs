// Stand-in for Seldenor.CheckBox.Core (the maker's library, not served here): a check box whose
// IsToggled flips on tap (the platform renderer draws it).
using Xamarin.Forms;

namespace Seldenor.CheckBox.Core
{
    public class CheckBox : View
    {
        public static readonly BindableProperty IsToggledProperty =
            BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay);

        public CheckBox()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsToggled = !IsToggled, () => IsEnabled) });
        }

        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }
    }
}
