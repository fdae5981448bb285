/*
 * Builds an activity checklist for a report by merging items fetched from the API with items saved
 * locally in SQLite, and adds or deletes those saved items. GetChecklistAsync reads the saved rows
 * for the report, current database user and domain. Remote items that match a saved row are
 * dropped, so each entry appears once. It then groups the resulting item view models for display.
 * AddAsync and RemoveAsync filter rows on the same report, user and domain fields as the read, so
 * rows they write or delete are the ones GetChecklistAsync later finds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Reports;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.Services.API;
using PelnoRio.Core.Services.Storage;
using PelnoRio.Core.ViewModels.Reports;

namespace PelnoRio.Core.Services.Reports
{
	[Preserve(AllMembers = true)]
	public class ActivityChecklistService : IActivityChecklistService
	{
		private readonly IApiService _apiService;
		private readonly ISQLiteDatabase _database;
		private readonly ISettingsAdapter _settingsAdapter;
		private readonly IMvxViewModelLoader _viewModelLoader;
		private readonly ILogger<ActivityChecklistService> _log;

		public ActivityChecklistService(
			IApiService apiService,
			ISQLiteDatabase database,
			ISettingsAdapter settingsAdapter,
			IMvxViewModelLoader viewModelLoader,
			ILogger<ActivityChecklistService> log)
		{
			_apiService = apiService;
			_database = database;
			_settingsAdapter = settingsAdapter;
			_viewModelLoader = viewModelLoader;
			_log = log;
		}

		#region IActivityChecklistService

		/// <summary>
		/// Errors are not thrown to the caller: any exception from the API call, the query or
		/// view-model loading is logged and returned as a response carrying the exception message
		/// instead of a list.
		/// </summary>
		public Task<ApiClientResponse<IList<ActivityChecklistGrouping>, string>> GetChecklistAsync(ReportModel model)
		{
			return Task.Run(async () =>
			{
				try
				{
					var checklist = await _apiService.GetActivityChecklistAsync(_settingsAdapter);

					var savedModels = await _database.RunInSQLiteContextAsync(async sqlite =>
					{
						var reportGuid = model.Guid;
						var userId = _database.DatabaseUserId;
						var domain = _database.DatabaseDomain;
						return await sqlite.Table<ActivityChecklistItemModel>()
						                   .Where(next => next.ReportGuid == reportGuid
						                                  && next.SeldenorUserId == userId
						                                  && next.SeldenorDomain == domain)
						                   .ToArrayAsync();
					}, "GetChecklistAsync");

					var viewModels = new List<ActivityChecklistItemViewModel>();
					// Saved rows become view models first, and each one removes its remote
					// counterpart from the fetched list. A saved row with no remote match is still
					// shown.
					foreach (var savedModel in savedModels)
					{
						// Matching needs both Group and Text to be equal. Only the first match is
						// removed, so a second identical remote entry still gets its own view
						// model in the next loop.
						var localItem = checklist.FirstOrDefault(next => next.Group == savedModel.Group && next.Text == savedModel.Text);
						if (localItem != null)
						{
							checklist.Remove(localItem);
						}

						viewModels.Add((ActivityChecklistItemViewModel)_viewModelLoader.LoadViewModel(
							new MvxViewModelRequest<ActivityChecklistItemViewModel>(),
							new ActivityChecklistItemViewModel.InData(savedModel),
							null,
							null));
					}

					// Whatever remains in the fetched list after the removals above has no saved
					// row and is added from the remote data.
					foreach (var remoteItem in checklist)
					{
						viewModels.Add((ActivityChecklistItemViewModel)_viewModelLoader.LoadViewModel(
							new MvxViewModelRequest<ActivityChecklistItemViewModel>(),
							new ActivityChecklistItemViewModel.InData(remoteItem),
							null,
							null));
					}

					// Groups whose key parses as a long sort numerically first; all other keys get
					// long.MaxValue and then sort by string. For example, keys "10", "2", "B", "A"
					// come out as 2, 10, A, B. Items inside each group are ordered by Title.
					var viewModel = viewModels.GroupBy(next => next.Group)
					                          .OrderBy(next => long.TryParse(next.Key, out var value) ? value : long.MaxValue)
					                          .ThenBy(next => next.Key)
					                          .Select(next => new ActivityChecklistGrouping(next.Key, next.OrderBy(a => a.Title).ToList()))
					                          .ToList();
					return new ApiClientResponse<IList<ActivityChecklistGrouping>, string>(viewModel);
				}
				catch (Exception x)
				{
					_log.LogError(x, "Cannot get the activity chechlist");
					return new ApiClientResponse<IList<ActivityChecklistGrouping>, string>(x.Message);
				}
			});
		}

		public Task<bool> AddAsync(ReportModel model, string group, string text)
		{
			return _database.RunInSQLiteContextAsync(
				async sqlite =>
				{
					var reportGuid = model.Guid;
					var userId = _database.DatabaseUserId;
					var domain = _database.DatabaseDomain;
					var models = await sqlite.Table<ActivityChecklistItemModel>()
					                         .Where(next => next.ReportGuid == reportGuid
					                                        && next.SeldenorUserId == userId
					                                        && next.SeldenorDomain == domain
					                                        && next.Group == group
					                                        && next.Text == text)
					                         .ToListAsync();
					// Adding an item that already exists for this report, user, domain, group and
					// text does nothing and reports success, so repeated calls create no
					// duplicates.
					if (models.Any())
					{
						return true;
					}
					// For a new item, success means the insert reported exactly one affected row.
					return await sqlite.InsertAsync(new ActivityChecklistItemModel
					{
						SeldenorUserId = userId,
						SeldenorDomain = domain,
						ReportGuid = reportGuid,
						Group = group,
						Text = text
					}) == 1;
				}, "AddAsync");
		}

		public Task<bool> RemoveAsync(ReportModel model, string group, string text)
		{
			return _database.RunInSQLiteContextAsync(
				async sqlite =>
				{
					var reportGuid = model.Guid;
					var userId = _database.DatabaseUserId;
					var domain = _database.DatabaseDomain;
					var models = await sqlite.Table<ActivityChecklistItemModel>()
					                         .Where(next => next.ReportGuid == reportGuid
					                                        && next.SeldenorUserId == userId
					                                        && next.SeldenorDomain == domain
					                                        && next.Group == group
					                                        && next.Text == text)
					                         .ToListAsync();
					// Every matching row is deleted, including any duplicates.
					foreach (var next in models)
					{
						await sqlite.DeleteAsync(next);
					}

					// True is returned even when no row matched, so callers cannot tell whether
					// anything was removed.
					return true;
				}, "RemoveAsync");
		}

		#endregion
	}
}
