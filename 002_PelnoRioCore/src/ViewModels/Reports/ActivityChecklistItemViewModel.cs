/*
 * Holds one checklist entry for display: its text, the group it belongs to and whether it is
 * ticked. The nested InData is built from either a response item model or a stored item model and
 * passed to Prepare, which copies its three values into observable properties. Group and Title can
 * only be set through Prepare, while IsSelected stays publicly settable so a parent view model can
 * flip it after changing the entry.
 */
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.API.Reports;
using PelnoRio.Core.Models.Reports;
using System;

namespace PelnoRio.Core.ViewModels.Reports
{
    [Preserve(AllMembers = true)]
    public class ActivityChecklistItemViewModel : ViewModelBase<ActivityChecklistItemViewModel.InData>
    {
        //--------------------------------------------------------------------
        #region Constructors

        public ActivityChecklistItemViewModel(ILocaleAdapter localeAdapter) : base(localeAdapter, null)
        {
        }

        /// <summary>
        /// Must run before the view binds, and a null parameter throws. Each value goes through
        /// SetProperty, so bindings are notified only when a value actually changes.
        /// </summary>
        public override void Prepare(InData parameter)
        {
            if (parameter is null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            Title = parameter.Text;
            Group = parameter.Group;
            IsSelected = parameter.IsSelected;
        }

        #endregion
        //--------------------------------------------------------------------

        //--------------------------------------------------------------------
        #region Properties

        public bool IsSelected
        {
            // The only property with a public setter, so the owning list can tick or untick the
            // entry without calling Prepare again.
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public string Group
        {
            get => _group;
            private set => SetProperty(ref _group, value);
        }

        public string Title
        {
            get => _title;
            private set => SetProperty(ref _title, value);
        }

        #endregion
        //--------------------------------------------------------------------


        //--------------------------------------------------------------------
        #region Fields

        private bool _isSelected;

        private string _group;
        private string _title;

        #endregion
        //--------------------------------------------------------------------

        //--------------------------------------------------------------------
        #region InData

        [Preserve(AllMembers = true)]
        public class InData
        {
            /// <summary>
            /// An entry built from the response item model starts unticked, while one built from
            /// the item model below starts ticked. The choice of constructor alone decides the
            /// initial tick state.
            /// </summary>
            public InData(ActivityChecklistResponseItemModel model)
            {
                if (model is null)
                    throw new ArgumentNullException(nameof(model));

                Group = model.Group;
                Text = model.Text;
                IsSelected = false;
            }

            public InData(ActivityChecklistItemModel model)
            {
                if (model is null)
                    throw new ArgumentNullException(nameof(model));

                Group = model.Group;
                Text = model.Text;
                IsSelected = true;
            }

            public string Group { get; }
            public string Text { get; }
            public bool IsSelected { get; }
        }
        #endregion
        //--------------------------------------------------------------------

    }
}
