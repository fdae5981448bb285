/*
 * Wraps one employee record as a picker row that can be ticked, starred and matched against a
 * search filter. Prepare must run before Id, Name or Apply are used, because it stores the model
 * and builds the search text from the employee's Inr and SuchName. Apply then does a
 * case-insensitive substring match against that text.
 */
using System;
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models;
using PelnoRio.Core.Models.API.Employees;

namespace PelnoRio.Core.ViewModels.Pickers
{
    [Preserve(AllMembers = true)]
    public class EmployeeItemViewModel : ViewModelBase<EmployeeModel>, IMultiPickerItemViewModelBase
    {
        private bool _isFavorite;
        private bool _isSelected;

        public EmployeeModel Model { get; private set; }

        public string SearchText { get; private set; }

        public string Id => Model.Inr.ToString();
        public string Name => Model.SuchName;

        public bool IsFavorite
        {
            get => _isFavorite;
            set => SetProperty(ref _isFavorite, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public EmployeeItemViewModel() : base(null, null)
        {
        }

        public override void Prepare(EmployeeModel parameter)
        {
            // A null model is rejected here, so Id and Name can dereference Model without checks
            // once Prepare has run.
            Model = parameter ?? throw new ArgumentNullException(nameof(parameter));

            // For Inr 42 and SuchName "Abc", SearchText is "42 Abc", so the filters "42", "abc"
            // and "2 A" all match.
            SearchText = $"{parameter.Inr} {parameter.SuchName}";
        }

        public bool Apply(string filter)
        {
            // A null or empty filter matches every row.
            if (string.IsNullOrEmpty(filter))
            {
                return true;
            }

            if (SearchText != null && SearchText.Contains(filter, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }
    }
}
