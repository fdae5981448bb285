/*
 * Picks a color for a time report entry from three bound values, checked in a fixed priority order
 * against four color properties set on the converter.
 */
using System;
using Xamarin.Forms;
using MvvmCross;
using MvvmCross.ViewModels;
using System.Globalization;
using PelnoRio.Core.ViewModels;
using PelnoRio.Core.ViewModels.Reports;

namespace PelnoRio.UI.Pages.Reports
{
	[Preserve(AllMembers = true)]
	public class TimeReportingColorConverter : IMultiValueConverter
	{
		public Color Default { get; set; }
		public Color Overlapping { get; set; }
		public Color Foreign { get; set; }
		public Color IsPause { get; set; }
	
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// Anything but exactly three values, or a target that cannot take a Color, leaves the
			// binding unset instead of throwing.
			if(values == null || values.Length != 3 || !targetType.IsAssignableFrom(typeof(Color)))
				return BindableProperty.UnsetValue;
			
			// Foreign beats overlap, which beats pause; for example, the values (true, an item,
			// true) give Foreign, and (false, null, false) give Default.
			if(values[0] is bool isForeign && isForeign)
				return Foreign;
			else if(values[1] is TimeReportingItemViewModel)
				return Overlapping;
			else if(values[2] is bool isPause && isPause)			
				return IsPause;
			else 
				return Default;
			
		}
		
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
