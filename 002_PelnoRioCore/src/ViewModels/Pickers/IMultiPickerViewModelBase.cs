using System.Windows.Input;
using MvvmCross;
using MvvmCross.ViewModels;
using PelnoRio.Core.Localization;

namespace PelnoRio.Core.ViewModels.Pickers
{
    /// <summary>
    /// A picker popup where several rows are ticked and then confirmed together; the list itself
    /// is bound by name as Data.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IMultiPickerViewModelBase : IMvxViewModel
    {
        string Title { get; }

        string FilterText { get; set; }

        bool IsBusy { get; set; }

        LocalizedResources Resources { get; }

        ICommand RefreshCommand { get; }

        ICommand SelectCommand { get; }

        ICommand CancelCommand { get; }

        ICommand SetFavoriteCommand { get; }
    }
}
