using System;
using MvvmCross;

namespace PelnoRio.UI.Views
{
	/// <summary>
	/// A page type with this attribute turns off the swipe gesture that opens the menu while it is
	/// the detail page (MainPage reads it; Android keeps the gesture as it is).
	/// </summary>
	[Preserve(AllMembers = true)]
	[AttributeUsage(AttributeTargets.Class)]
	public class PreventMasterDetailPageGestureAttribute : Attribute
	{
	}
}
