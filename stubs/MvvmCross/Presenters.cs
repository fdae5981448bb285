// Stand-in for MvvmCross (core, 8.x API shape); the library is not served here.
// This file: the view presenter contract (what the view dispatcher hands requests to) and the views
// container, the view model -> view map a platform setup fills from InitializeLookupDictionary.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
        Task<bool> Close(IMvxViewModel viewModel);
    }
}

namespace MvvmCross.Views
{
    public interface IMvxViewsContainer
    {
        void Add(Type viewModelType, Type viewType);
        void AddAll(IDictionary<Type, Type> viewModelViewLookup);
        bool TryGetViewType(Type viewModelType, out Type viewType);
        Type GetViewType(Type viewModelType);
    }

    public class MvxViewsContainer : IMvxViewsContainer
    {
        private readonly Dictionary<Type, Type> _views = new Dictionary<Type, Type>();

        public void Add(Type viewModelType, Type viewType)
        {
            lock (_views)
                _views[viewModelType] = viewType;
        }

        public void AddAll(IDictionary<Type, Type> viewModelViewLookup)
        {
            foreach (var pair in viewModelViewLookup)
                Add(pair.Key, pair.Value);
        }

        public bool TryGetViewType(Type viewModelType, out Type viewType)
        {
            lock (_views)
                return _views.TryGetValue(viewModelType, out viewType);
        }

        public Type GetViewType(Type viewModelType)
            => TryGetViewType(viewModelType, out var viewType)
                ? viewType
                : throw new KeyNotFoundException($"No view is registered for {viewModelType.FullName}");
    }
}
