/*
 * Turns a bool binding value into whether a toolbar item is shown, which is true only when the
 * value is true on an iOS tablet.
 */
using System;
using System.Globalization;
using MvvmCross;
using MvvmCross.ViewModels;
using PelnoRio.Core.ViewModels;
using PelnoRio.Core.ViewModels.Reports;
using Xamarin.Forms;

namespace PelnoRio.UI.Pages.Reports
{
	[Preserve(AllMembers = true)]
	public class SplashToolbarItemConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if(value is bool show)
				return show && Device.Idiom == TargetIdiom.Tablet && Device.RuntimePlatform == Device.iOS;
			// Non-bool input, null included, yields null rather than false.
			return null;
		}
		
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
