/*
 * Label subclass adding bindable properties: a tap command and a double-tap command, each with its
 * own parameter, plus a FixAndroidShift flag. Commands and parameters default to null and the flag
 * to false. Every property binds two-way by default. The class only stores these values; nothing
 * here invokes the commands or reads the flag.
 */
using System.Windows.Input;

using Xamarin.Forms;

namespace PelnoRio.UI.Views
{
	[MvvmCross.Preserve(AllMembers = true)]
	public class ExtendedLabel : Label
	{
		/// <summary>
		/// Command meant for a single tap; null means no command is set.
		/// </summary>
		public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(
			nameof(TapCommand), typeof(ICommand), typeof(ExtendedLabel),
			defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
		public ICommand TapCommand
		{
			get { return (ICommand)GetValue(TapCommandProperty); }
			set { SetValue(TapCommandProperty, value); }
		}

		/// <summary>
		/// Object kept alongside TapCommand as its parameter, independent of the double-tap
		/// parameter.
		/// </summary>
		public static readonly BindableProperty TapCommandParameterProperty = BindableProperty.Create(
			nameof(TapCommandParameter), typeof(object), typeof(ExtendedLabel),
			defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
		public object TapCommandParameter
		{
			get { return GetValue(TapCommandParameterProperty); }
			set { SetValue(TapCommandParameterProperty, value); }
		}

		/// <summary>
		/// Command meant for a double tap, kept apart from the single-tap command so both can be
		/// bound at once.
		/// </summary>
		public static readonly BindableProperty DoubleTapCommandProperty = BindableProperty.Create(
			nameof(DoubleTapCommand), typeof(ICommand), typeof(ExtendedLabel),
			defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
		public ICommand DoubleTapCommand
		{
			get { return (ICommand)GetValue(DoubleTapCommandProperty); }
			set { SetValue(DoubleTapCommandProperty, value); }
		}

		public static readonly BindableProperty DoubleTapCommandParameterProperty = BindableProperty.Create(
			nameof(DoubleTapCommandParameter), typeof(object), typeof(ExtendedLabel),
			defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
		public object DoubleTapCommandParameter
		{
			get { return GetValue(DoubleTapCommandParameterProperty); }
			set { SetValue(DoubleTapCommandParameterProperty, value); }
		}

		/// <summary>
		/// Boolean flag, false unless set, whose name refers to Android.
		/// </summary>
		public static readonly BindableProperty FixAndroidShiftProperty = BindableProperty.Create(
			nameof(FixAndroidShift), typeof(bool), typeof(ExtendedLabel),
			defaultValue: false, defaultBindingMode: BindingMode.TwoWay);
		public bool FixAndroidShift
		{
			get { return (bool)GetValue(FixAndroidShiftProperty); }
			set { SetValue(FixAndroidShiftProperty, value); }
		}
	}
}
