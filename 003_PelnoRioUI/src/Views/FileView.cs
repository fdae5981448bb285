using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.Views
{
	/// <summary>
	/// Shows the file at FilePath; the platform renderer draws it.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class FileView : View
	{
		public static readonly BindableProperty FilePathProperty = BindableProperty.Create(
			nameof(FilePath), typeof(string), typeof(FileView));

		public string FilePath
		{
			get => (string)GetValue(FilePathProperty);
			set => SetValue(FilePathProperty, value);
		}
	}
}
