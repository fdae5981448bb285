// Stand-in for Seldenor.ModalPopup.MvvmCross (the maker's library, not served here): the Forms page
// presenter that also shows [MvxModalPopupPagePresentation] pages as popups. Only its contract is
// here so far: showing pages is not done yet, so its requests fail with NotSupportedException.
using System;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters;
using MvvmCross.ViewModels;

namespace Seldenor.ModalPopup.Presenters
{
    public class MvxRgPopupFormsPagePresenter : IMvxFormsPagePresenter
    {
        public MvxRgPopupFormsPagePresenter(IMvxFormsViewPresenter platformPresenter) => PlatformPresenter = platformPresenter;

        public IMvxFormsViewPresenter PlatformPresenter { get; set; }

        public virtual Task<bool> Show(MvxViewModelRequest request)
            => Task.FromException<bool>(new NotSupportedException($"Showing pages is not implemented yet ({request.ViewModelType?.Name})"));

        public virtual Task<bool> ChangePresentation(MvxPresentationHint hint)
            => Task.FromException<bool>(new NotSupportedException("Changing the presentation is not implemented yet"));

        public virtual Task<bool> Close(IMvxViewModel viewModel)
            => Task.FromException<bool>(new NotSupportedException("Closing pages is not implemented yet"));
    }
}
