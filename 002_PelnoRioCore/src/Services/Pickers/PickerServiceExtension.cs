/*
 * Extension overloads let callers favorite or unfavorite a picker model directly. Each derives a
 * string key from the model's identifier, pairs it with the matching FavoriteRecordType and hands
 * both to the string-based SetFavoriteAsync or RemoveFavoriteAsync of IPickerService, returning
 * that call's task unchanged.
 */
using MvvmCross;
using PelnoRio.Core.Models.API.Employees;
using PelnoRio.Core.Models.API.Machines;
using PelnoRio.Core.Models.API.Professions;
using PelnoRio.Core.Models.API.Projects;
using PelnoRio.Core.Models.API.Reports;
using PelnoRio.Core.Models.API.TimeReporting;
using PelnoRio.Core.Models.Favorites;
using System.Threading.Tasks;

namespace PelnoRio.Core.Services.Pickers
{
	/// <summary>
	/// Keeps these extension methods from being removed by the linker.
	/// </summary>
	[Preserve(AllMembers =true)]
    public static class PickerServiceExtension
	{
		public static Task<bool> SetFavoriteAsync(this IPickerService self, ProjectModel model)
		{
			// Projects are keyed by OrderNo and stored under the ConstructionSite record type.
			return self.SetFavoriteAsync(model.OrderNo.ToString(), FavoriteRecordType.ConstructionSite);
		}

		public static Task<bool> SetFavoriteAsync(this IPickerService self, EmployeeModel model)
		{
			return self.SetFavoriteAsync(model.Inr.ToString(), FavoriteRecordType.Employee);
		}

		public static Task<bool> SetFavoriteAsync(this IPickerService self, FunctionModel model)
		{
			// Nr is passed as is, without ToString, unlike the other overloads.
			return self.SetFavoriteAsync(model.Nr, FavoriteRecordType.Profession);
		}

		public static Task<bool> SetFavoriteAsync(this IPickerService self, MachineModel model)
		{
			return self.SetFavoriteAsync(model.Inr.ToString(), FavoriteRecordType.Machine);
		}

		public static Task<bool> SetFavoriteAsync(this IPickerService self, WageTypeResponseModel model)
		{
			// Wage types are keyed by Lsta.
			return self.SetFavoriteAsync(model.Lsta.ToString(), FavoriteRecordType.WageType);
		}

		public static Task<bool> SetFavoriteAsync(this IPickerService self, ReportActivityModel model)
		{
			return self.SetFavoriteAsync(model.Id.ToString(), FavoriteRecordType.ReportActivity);
		}

		/// <summary>
		/// Each Remove overload builds its key exactly as its Set counterpart does, so a change to
		/// one key derivation has to be made in its pair as well.
		/// </summary>
		public static Task<bool> RemoveFavoriteAsync(this IPickerService self, ProjectModel model)
		{
			return self.RemoveFavoriteAsync(model.OrderNo.ToString(), FavoriteRecordType.ConstructionSite);
		}

		public static Task<bool> RemoveFavoriteAsync(this IPickerService self, EmployeeModel model)
		{
			return self.RemoveFavoriteAsync(model.Inr.ToString(), FavoriteRecordType.Employee);
		}

		public static Task<bool> RemoveFavoriteAsync(this IPickerService self, FunctionModel model)
		{
			return self.RemoveFavoriteAsync(model.Nr, FavoriteRecordType.Profession);
		}

		public static Task<bool> RemoveFavoriteAsync(this IPickerService self, MachineModel model)
		{
			return self.RemoveFavoriteAsync(model.Inr.ToString(), FavoriteRecordType.Machine);
		}

		public static Task<bool> RemoveFavoriteAsync(this IPickerService self, WageTypeResponseModel model)
		{
			return self.RemoveFavoriteAsync(model.Lsta.ToString(), FavoriteRecordType.WageType);
		}

		public static Task<bool> RemoveFavoriteAsync(this IPickerService self, ReportActivityModel model)
		{
			return self.RemoveFavoriteAsync(model.Id.ToString(), FavoriteRecordType.ReportActivity);
		}
    }
}
