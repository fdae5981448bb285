/*
 * Chooses the Default or Foreign data template for each time report list item based on its
 * IsForeign flag.
 */
using System;
using Xamarin.Forms;
using MvvmCross;
using MvvmCross.ViewModels;
using Device = Xamarin.Forms.Device;
using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.Core.Models;

namespace PelnoRio.UI.Pages.Reports
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true )]
	public class TimeReportingItemTemplateSelector : DataTemplateSelector
    {
			public DataTemplate Foreign { get; set; }
			public DataTemplate Default { get; set; }
	
			protected override DataTemplate OnSelectTemplate (object item, BindableObject container)
			{
				// Any item that is not a TimeReportingItemViewModel, null included, throws, so the
				// list must hold only those view models.
				if (!(item is TimeReportingItemViewModel itemVm))
					throw new NotSupportedException ($"Type {item?.GetType ()} is not supported");
				
				if(!itemVm.IsForeign)
					return Default;
				return Foreign;
			}
    }
}
