/*
 * Wraps one wage type for picker lists, carrying favorite and selection flags and a text used for
 * case-insensitive matching. Prepare stores the model and builds that search text from its number
 * and title, so Id and Name need Prepare to have run first.
 */
using MvvmCross;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models;
using PelnoRio.Core.Models.API.TimeReporting;

namespace PelnoRio.Core.ViewModels.Pickers
{
    [Preserve(AllMembers = true)]
    public class WageTypePickerItemViewModel : ViewModelBase<WageTypeResponseModel>, IMultiPickerItemViewModelBase, IFilterable
    {
        #region variables
        private bool _isFavorite;
        private bool _iselected;
        #endregion

        #region properties
        public WageTypeResponseModel Model { get; private set; }

        public string SearchText { get; private set; }

        public string Id => Model.Lsta.ToString();

        public string Name => Model.Title;

        public bool IsFavorite
        {
            get => _isFavorite;
            set => SetProperty(ref _isFavorite, value);
        }

        public bool IsSelected
        {
            get => _iselected;
            set => SetProperty(ref _iselected, value);
        }
        #endregion

        /// <summary>
        /// Passes null for both base arguments, so the item is built without any services.
        /// </summary>
        public WageTypePickerItemViewModel() : base(null, null)
        { }

        public override void Prepare(WageTypeResponseModel parameter)
        {
            Model = parameter ?? throw new System.ArgumentNullException(nameof(parameter));
            // For example, Lsta 120 and Title "Overtime" give "120 Overtime", which the filter
            // "120 over" matches.
            SearchText = $"{parameter.Lsta} {parameter.Title}";
        }

        public bool Apply(string filter)
        {
            // An empty filter keeps every item; before Prepare the search text is null, so any
            // other filter rejects the item.
            if (string.IsNullOrEmpty(filter))
                return true;

            if (SearchText?.Contains(filter, System.StringComparison.OrdinalIgnoreCase) == true)
                return true;

            return false;
        }
    }
}
