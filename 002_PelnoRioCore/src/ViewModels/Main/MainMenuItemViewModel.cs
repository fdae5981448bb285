/*
 * Represents one main menu entry whose kind is fixed at construction. That kind picks both the
 * glyph string returned by Icon and the resource key for Title, and an unlisted value gives empty
 * strings. IsSelected is the only state that changes.
 */
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.Device;

namespace PelnoRio.Core.ViewModels.Main
{
	[MvvmCross.Preserve(AllMembers = true)]
	public class MainMenuItemViewModel : ViewModelBase
	{
		#region Nested types

		public enum Types
		{
			Settings,
			Machines,
			Maintenance,
			Reports
		}

		#endregion


		#region Fields

		private readonly Types _type;
		private bool _isSelected;

		#endregion


		#region Properties

		public Types Type => _type;

		public string Icon
		{
			get
			{
				switch (_type)
				{
					case Types.Settings: return "\uf013";//Settings
					case Types.Machines: return "\uf5e4";//Tractor
					case Types.Maintenance: return "\uf0ad"; //Wrench
					case Types.Reports: return "\uf328";
					default: return string.Empty;
				}
			}
		}

		public string Title
		{
			get
			{
				switch (_type)
				{
					case Types.Settings: return Resources["MainPageMenuSettings"];
					case Types.Machines: return Resources["MainPageMenuMachines"];
					case Types.Maintenance: return Resources["MainPageMenuMaintenance"];
					case Types.Reports: return Resources["MainPageMenuReports"];
					default: return string.Empty;
				}
			}
		}

		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				SetProperty(ref _isSelected, value);

				// On iOS, Icon and Title are re-announced after every assignment, even when
				// SetProperty found the value unchanged, so bindings re-read both. Other platforms
				// only get the IsSelected notification.
				if (OSType == OSType.iOS)
					this.RaisePropertiesChanged(nameof(this.Icon), nameof(this.Title));
			}
		}

		#endregion


		#region ctor

		public MainMenuItemViewModel(ILocaleAdapter localizeAdapter, IDeviceInfoAdapter deviceInfoAdapter, Types type) : base(localizeAdapter, deviceInfoAdapter)
		{
			_type = type;
		}

		#endregion
	}
}
