using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.Views
{
	/// <summary>
	/// A progress bar without a known end, animated while IsRunning; the platform renderer draws
	/// it in Color.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class IndeterminateProgressBar : View
	{
		public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(
			nameof(IsRunning), typeof(bool), typeof(IndeterminateProgressBar), false);

		public static readonly BindableProperty ColorProperty = BindableProperty.Create(
			nameof(Color), typeof(Color), typeof(IndeterminateProgressBar), Color.Default);

		public bool IsRunning
		{
			get => (bool)GetValue(IsRunningProperty);
			set => SetValue(IsRunningProperty, value);
		}

		public Color Color
		{
			get => (Color)GetValue(ColorProperty);
			set => SetValue(ColorProperty, value);
		}
	}
}
