// Stand-in for MvvmCross (core, 8.x API shape); the library is not served here.
// This file: property change notification, the view model interfaces and bases with their
// lifecycle (Prepare, Initialize, ViewCreated ... ViewDestroy), MvxNotifyTask, bundles, view model
// requests, the view model loader interface and the presentation hint.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;

namespace MvvmCross.ViewModels
{
    // Raises PropertyChanged synchronously on the calling thread.
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        public Task RaisePropertyChanged(string whichProperty)
            => RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : property.Body;
            if (body is not MemberExpression member)
                throw new ArgumentException("The expression must name a property, as in () => Name", nameof(property));
            return RaisePropertyChanged(member.Member.Name);
        }

        /// <summary>
        /// MvvmCross by default marshals this through the main-thread dispatcher, and its returned
        /// task follows that. Here the handlers have already run when the completed task comes
        /// back.
        /// </summary>
        public virtual Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            PropertyChanged?.Invoke(this, changedArgs);
            return Task.CompletedTask;
        }
    }

    public interface IMvxViewModel
    {
        void ViewCreated();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDisappearing();
        void ViewDisappeared();
        void ViewDestroy(bool viewFinishing = true);
        void Prepare();
        Task Initialize();
        MvxNotifyTask InitializeTask { get; set; }
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public interface IMvxViewModel<TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void ViewCreated() { }
        public virtual void ViewAppearing() { }
        public virtual void ViewAppeared() { }
        public virtual void ViewDisappearing() { }
        public virtual void ViewDisappeared() { }
        public virtual void ViewDestroy(bool viewFinishing = true) { }
        public virtual void Prepare() { }
        public virtual Task Initialize() => Task.CompletedTask;
        public MvxNotifyTask InitializeTask { get; set; }
    }

    public abstract class MvxNavigationViewModel : MvxViewModel
    {
        // Both may be null; Log is then a logger that drops everything.
        protected MvxNavigationViewModel(ILoggerFactory logFactory, IMvxNavigationService navigationService)
        {
            LoggerFactory = logFactory;
            NavigationService = navigationService;
            Log = logFactory?.CreateLogger(GetType().Name) ?? NullLogger.Instance;
        }

        protected IMvxNavigationService NavigationService { get; }
        protected ILoggerFactory LoggerFactory { get; }
        protected ILogger Log { get; }
    }

    // Watches a task: the Is* properties and Exception follow it, PropertyChanged reports the end.
    // A fault is recorded here and not rethrown.
    public sealed class MvxNotifyTask : INotifyPropertyChanged
    {
        private MvxNotifyTask(Task task)
        {
            Task = task;
            TaskCompleted = WatchAsync(task);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Task Task { get; }
        // Completes (never faults) once Task has ended and the change events have been raised.
        public Task TaskCompleted { get; }
        public bool IsCompleted => Task.IsCompleted;
        public bool IsSuccessfullyCompleted => Task.Status == TaskStatus.RanToCompletion;
        public bool IsCanceled => Task.IsCanceled;
        public bool IsFaulted => Task.IsFaulted;
        public AggregateException Exception => Task.Exception;

        /// <summary>
        /// MvvmCross's Create overloads also take an onException callback, and its MvxNotifyTask
        /// also has Status, IsNotCompleted, InnerException and ErrorMessage. None of these exist
        /// here, and here a synchronous throw from asyncAction becomes a faulted task.
        /// </summary>
        public static MvxNotifyTask Create(Func<Task> asyncAction)
        {
            Task task;
            try
            {
                task = asyncAction() ?? Task.CompletedTask;
            }
            catch (Exception e)
            {
                task = Task.FromException(e);
            }
            return new MvxNotifyTask(task);
        }

        public static MvxNotifyTask Create(Task task) => new MvxNotifyTask(task ?? throw new ArgumentNullException(nameof(task)));

        private async Task WatchAsync(Task task)
        {
            try
            {
                await task;
            }
            catch
            {
                // Kept on Task; read through IsFaulted/IsCanceled/Exception.
            }

            var handler = PropertyChanged;
            if (handler == null)
                return;
            handler(this, new PropertyChangedEventArgs(nameof(IsCompleted)));
            if (task.IsCanceled)
                handler(this, new PropertyChangedEventArgs(nameof(IsCanceled)));
            else if (task.IsFaulted)
            {
                handler(this, new PropertyChangedEventArgs(nameof(IsFaulted)));
                handler(this, new PropertyChangedEventArgs(nameof(Exception)));
            }
            else
                handler(this, new PropertyChangedEventArgs(nameof(IsSuccessfullyCompleted)));
        }
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle(IDictionary<string, string> data = null)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }
    }

    public static class MvxBundleExtensions
    {
        public static IDictionary<string, string> SafeGetData(this IMvxBundle bundle) => bundle?.Data;
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest() { }

        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle = null, IMvxBundle presentationBundle = null)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterBundle.SafeGetData();
            PresentationValues = presentationBundle.SafeGetData();
        }

        public Type ViewModelType { get; set; }
        public IDictionary<string, string> ParameterValues { get; set; }
        public IDictionary<string, string> PresentationValues { get; set; }
    }

    public class MvxViewModelRequest<TViewModel> : MvxViewModelRequest where TViewModel : IMvxViewModel
    {
        public MvxViewModelRequest() : base(typeof(TViewModel)) { }
    }

    // A request for a view model that already exists, so nothing has to be loaded.
    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance)
            : base((viewModelInstance ?? throw new ArgumentNullException(nameof(viewModelInstance))).GetType())
        {
            ViewModelInstance = viewModelInstance;
        }

        public IMvxViewModel ViewModelInstance { get; set; }
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);

        // savedState has a default here: MaintenanceService calls this with two arguments.
        IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState = null, IMvxNavigateEventArgs navigationArgs = null);
    }

    // Builds a view model through the IoC (or takes the instance of an instance request), then
    // runs Prepare, Prepare(parameter) and starts Initialize, as MvvmCross' loader does.
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        /// <summary>
        /// Both overloads ignore savedState and navigationArgs. MvvmCross restores a given saved
        /// state into the view model before Prepare, so reloading saved state does nothing through
        /// this loader.
        /// </summary>
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
            => Load(request, vm => { });

        public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState = null, IMvxNavigateEventArgs navigationArgs = null)
            => Load(request, vm => ((IMvxViewModel<TParameter>)vm).Prepare(param));

        private static IMvxViewModel Load(MvxViewModelRequest request, Action<IMvxViewModel> prepare)
        {
            var viewModel = request is MvxViewModelInstanceRequest instanceRequest
                ? instanceRequest.ViewModelInstance
                : (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(request.ViewModelType);
            viewModel.Prepare();
            prepare(viewModel);
            viewModel.InitializeTask = MvxNotifyTask.Create(viewModel.Initialize);
            return viewModel;
        }
    }

    public class MvxPresentationHint
    {
        public MvxPresentationHint(IMvxBundle body = null)
        {
            Body = body ?? new MvxBundle();
        }

        public IMvxBundle Body { get; }
    }
}
