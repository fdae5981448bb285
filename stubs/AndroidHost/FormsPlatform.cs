// Stand-in for Xamarin.Forms.Platform.Android (and its Xamarin.Forms.Forms / ExportRenderer): the
// served Xamarin.Forms has no Android platform. Forms.Init gives Forms its platform services and
// system resources and registers the renderers and effects the assemblies export; the activity's
// platform creates the registered renderer for each shown element (the main page, its visual
// children, modal pages), hands it the element so OnElementChanged runs, and attaches effects.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle, Assembly resourceAssembly)
        {
            Context = activity;
            if (IsInitialized)
                return;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(activity.Resources.Configuration.SmallestScreenWidthDp >= 600 ? TargetIdiom.Tablet : TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            Registrar.Registered.Register(typeof(VisualElement), typeof(DefaultRenderer));
            Registrar.Registered.Register(typeof(Page), typeof(PageRenderer));
            Registrar.Registered.Register(typeof(Label), typeof(LabelRenderer));
            Registrar.Registered.Register(typeof(ListView), typeof(ListViewRenderer));
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        private sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// This stub gives an empty dictionary, so system style keys such as the body and title
            /// text styles are undefined. Forms on Android fills them with styles built from the
            /// theme's text appearances.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        private sealed class AndroidDeviceInfo : DeviceInfo
        {
            private static global::Android.Util.DisplayMetrics Metrics => global::Android.Content.Res.Resources.System.DisplayMetrics;
            public override Size PixelScreenSize => new Size(Metrics.WidthPixels, Metrics.HeightPixels);
            public override Size ScaledScreenSize => new Size(Metrics.WidthPixels / Metrics.Density, Metrics.HeightPixels / Metrics.Density);
            public override double ScalingFactor => Metrics.Density;
        }

        private sealed class AndroidTicker : Ticker
        {
            private Timer _timer;
            protected override void EnableTimer() => _timer = new Timer(_ => global::Android.App.Application.Post(() => SendSignals()), null, 16, 16);
            protected override void DisableTimer() => _timer?.Dispose();
        }

        private sealed class AndroidPlatformServices : IPlatformServices
        {
            private static readonly HttpClient s_http = new HttpClient();

            public bool IsInvokeRequired => !global::Android.App.Application.IsMainThread;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// This stub always gives light. Forms on Android reads the night mode of the context's
            /// current configuration.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => global::Android.App.Application.Post(action);
            public Ticker CreateTicker() => new AndroidTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => s_http.GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();
            public void OpenUriAction(Uri uri) => Context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));
            public void QuitApplication() => (Context as global::Android.App.Activity)?.Finish();

            // Android's text sizes, in dp.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
                NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Title => 24,
                NamedSize.Subtitle => 16, _ => 14,
            };

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => global::Android.App.Application.Post(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
            }

            // Text is measured at 0.55 em per character, one line per 1.2 em; other views are empty.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var text = view switch { Label l => l.Text, Button b => b.Text, Entry e => e.Text ?? e.Placeholder, Editor e => e.Text, _ => null };
                if (string.IsNullOrEmpty(text))
                    return new SizeRequest(new Size(0, 0));
                var em = (view as IFontElement)?.FontSize > 0 ? ((IFontElement)view).FontSize : 14;
                var width = text.Length * em * 0.55;
                var lines = double.IsInfinity(widthConstraint) || widthConstraint <= 0 ? 1 : Math.Ceiling(width / widthConstraint);
                return new SizeRequest(new Size(Math.Min(width, double.IsInfinity(widthConstraint) ? width : widthConstraint), lines * em * 1.2));
            }
        }

        // The app's private files (Android's files dir): the personal folder.
        private sealed class IsolatedStorage : IIsolatedStorageFile
        {
            private static string Full(string path) => Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), path);
            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
        }
    }

    // [assembly: ExportRenderer(typeof(Element), typeof(Renderer))]: Forms.Init registers it.
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement) { }
    }

    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }
        AView View { get; }
        event EventHandler<VisualElementChangedEventArgs> ElementChanged;
        void SetElement(VisualElement element);
    }

    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, AView> { }

    // Creates and keeps the renderers of the shown elements.
    public class Platform
    {
        public static readonly BindableProperty RendererProperty =
            BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        public static IVisualElementRenderer GetRenderer(VisualElement element) => (IVisualElementRenderer)element.GetValue(RendererProperty);
        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer) => element.SetValue(RendererProperty, renderer);

        // The renderer registered for the element's type (or its nearest base type's), with the element set.
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context)
                           ?? new DefaultRenderer(context);
            renderer.SetElement(element);
            return renderer;
        }

        // The visual children shown with an element: a navigation or tabbed page shows its current page.
        internal static IEnumerable<VisualElement> ShownChildren(Element element) => element is IPageContainer<Page> container
            ? new[] { container.CurrentPage }.Where(p => p != null)
            : ((IElementController)element).LogicalChildren.OfType<VisualElement>();
    }

    public class FormsViewGroup : global::Android.Views.ViewGroup
    {
        public FormsViewGroup(Context context) : base(context) { }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Here each child fills the whole group. In Forms, each child renderer is laid out at
            // its element's own layout bounds.
            for (var i = 0; i < ChildCount; i++)
                GetChildAt(i).Layout(0, 0, r - l, b - t);
        }
    }

    // A renderer: the native view of an element. It follows the element's property changes, hosts
    // the renderers of the element's shown children, and attaches the element's platform effects.
    public class VisualElementRenderer<TElement> : FormsViewGroup, IVisualElementRenderer, IEffectControlProvider
        where TElement : VisualElement
    {
        private readonly Dictionary<VisualElement, IVisualElementRenderer> _children = new Dictionary<VisualElement, IVisualElementRenderer>();

        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        public AView View => this;

        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null)
            {
                old.PropertyChanged -= OnElementPropertyChanged;
                old.ChildAdded -= OnChildrenChanged;
                old.ChildRemoved -= OnChildrenChanged;
                Platform.SetRenderer(old, null);
            }
            Element = (TElement)element;
            if (Element != null)
            {
                Platform.SetRenderer(Element, this);
                Element.PropertyChanged += OnElementPropertyChanged;
                Element.ChildAdded += OnChildrenChanged;
                Element.ChildRemoved += OnChildrenChanged;
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
            ElementChanged?.Invoke(this, new VisualElementChangedEventArgs(old, Element));
            if (Element != null)
                Element.EffectControlProvider = this;
            UpdateChildren();
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPage")
                UpdateChildren();
        }

        private void OnChildrenChanged(object sender, ElementEventArgs e) => UpdateChildren();

        // Child renderers come and go with the element's shown children.
        private void UpdateChildren()
        {
            var shown = Element == null ? new List<VisualElement>() : Platform.ShownChildren(Element).ToList();
            foreach (var gone in _children.Keys.Except(shown).ToList())
            {
                RemoveView(_children[gone].View);
                _children[gone].Dispose();
                _children.Remove(gone);
            }
            foreach (var child in shown.Where(c => !_children.ContainsKey(c)))
            {
                var renderer = Platform.CreateRendererWithContext(child, Context);
                _children[child] = renderer;
                AddView(renderer.View);
            }
        }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
                OnRegisterEffect(platformEffect);
        }

        protected virtual void OnRegisterEffect(PlatformEffect effect)
        {
            effect.SetContainer(this);
            effect.SetControl(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var child in _children.Values)
                    child.Dispose();
                _children.Clear();
                if (Element != null)
                {
                    Element.PropertyChanged -= OnElementPropertyChanged;
                    Element.ChildAdded -= OnChildrenChanged;
                    Element.ChildRemoved -= OnChildrenChanged;
                    if (Platform.GetRenderer(Element) == this)
                        Platform.SetRenderer(Element, null);
                }
            }
            base.Dispose(disposing);
        }
    }

    public class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(Context context) : base(context) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected virtual TNativeView CreateNativeControl() => default;

        protected void SetNativeControl(TNativeView control) => SetNativeControl(control, control);

        // The control goes into the renderer inside container (the control itself, or a wrapper).
        internal void SetNativeControl(TNativeView control, AView container)
        {
            if (Control != null)
                RemoveView(Control.Parent as AView == this ? Control : (AView)Control.Parent);
            Control = control;
            AddView(container);
        }

        protected override void OnRegisterEffect(PlatformEffect effect)
        {
            effect.SetContainer(this);
            effect.SetControl(Control ?? (AView)this);
        }
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
        public LabelRenderer(Context context) : base(context) { }

        protected override global::Android.Widget.TextView CreateNativeControl() => new global::Android.Widget.TextView(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
                SetNativeControl(CreateNativeControl());
            // Only the text reaches the TextView here, with FormattedText as its plain string. The
            // Forms renderer also applies text colour, font, alignment and spans.
            Control.Text = e.NewElement.Text ?? e.NewElement.FormattedText?.ToString();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Label.TextProperty.PropertyName || e.PropertyName == Label.FormattedTextProperty.PropertyName)
                Control.Text = Element.Text ?? Element.FormattedText?.ToString();
        }
    }

    // The list sits in a pull-to-refresh layout, which shows the element's IsRefreshing.
    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
    {
        private AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout _refresh;

        public ListViewRenderer(Context context) : base(context) { }

        protected override global::Android.Widget.ListView CreateNativeControl() => new global::Android.Widget.ListView(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null || Control != null)
                return;
            _refresh = new AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout(Context) { Refreshing = e.NewElement.IsRefreshing };
            // The list gets no adapter here, so the element's items and cells never appear, and
            // pulling the layout never runs RefreshCommand. Forms fills the Android ListView
            // through an adapter of cell views.
            var list = CreateNativeControl();
            _refresh.AddView(list);
            SetNativeControl(list, _refresh);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == ListView.IsRefreshingProperty.PropertyName && _refresh != null)
                _refresh.Refreshing = Element.IsRefreshing;
        }
    }

    // A page appears when its view is attached to the window and disappears when detached.
    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context) { }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            ((IPageController)Element)?.SendAppearing();
        }

        protected override void OnDetachedFromWindow()
        {
            ((IPageController)Element)?.SendDisappearing();
            base.OnDetachedFromWindow();
        }
    }

    // The activity that shows a Forms application: its main page as content, modal pages over it.
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        private Application _application;
        private global::Android.Widget.FrameLayout _layout;
        private IVisualElementRenderer _mainRenderer;
        private readonly Dictionary<Page, IVisualElementRenderer> _modals = new Dictionary<Page, IVisualElementRenderer>();
        private bool _started;

        /// <summary>
        /// Both values are only stored here. FormsAppCompatActivity inflates these layouts for its
        /// toolbar and tabs.
        /// </summary>
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            if (_application != null)
            {
                _application.PropertyChanged -= OnApplicationPropertyChanged;
                _application.ModalPushed -= OnModalPushed;
                _application.ModalPopped -= OnModalPopped;
            }
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.Current = application;
            _layout ??= new global::Android.Widget.FrameLayout(this);
            application.PropertyChanged += OnApplicationPropertyChanged;
            application.ModalPushed += OnModalPushed;
            application.ModalPopped += OnModalPopped;
            SetContentView(_layout);
            SetMainPage();
        }

        private void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
                SetMainPage();
        }

        private void SetMainPage()
        {
            if (_mainRenderer?.Element == _application.MainPage)
                return;
            if (_mainRenderer != null)
            {
                _layout.RemoveView(_mainRenderer.View);
                _mainRenderer.Dispose();
                _mainRenderer = null;
            }
            if (_application.MainPage == null)
                return;
            _mainRenderer = Platform.CreateRendererWithContext(_application.MainPage, this);
            _layout.AddView(_mainRenderer.View);
            Relayout();
        }

        private void OnModalPushed(object sender, ModalPushedEventArgs e)
        {
            var renderer = Platform.CreateRendererWithContext(e.Modal, this);
            _modals[e.Modal] = renderer;
            _layout.AddView(renderer.View);
            Relayout();
        }

        private void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            if (!_modals.Remove(e.Modal, out var renderer))
                return;
            _layout.RemoveView(renderer.View);
            renderer.Dispose();
        }

        private void Relayout()
        {
            if (!Window.IsVisible)
                return;
            var metrics = global::Android.Content.Res.Resources.System.DisplayMetrics;
            _layout.Layout(0, 0, metrics.WidthPixels, metrics.HeightPixels);
            _layout.ViewTreeObserver.DispatchOnGlobalLayout();
        }

        // Back goes to the top modal page, else to the main page; unhandled, it closes the activity.
        public override void OnBackPressed()
        {
            var modals = _application?.NavigationProxy.ModalStack;
            if (modals?.Count > 0)
            {
                if (!modals[modals.Count - 1].SendBackButtonPressed())
                    _application.MainPage.Navigation.PopModalAsync();
                return;
            }
            if (_application?.MainPage?.SendBackButtonPressed() != true)
                base.OnBackPressed();
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_started)
                _application?.SendResume();
            else
                _application?.SendStart();
            _started = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            _application?.SendSleep();
        }
    }

    public static class ContextExtensions
    {
        public static double FromPixels(this Context context, double pixels) => pixels / context.Resources.DisplayMetrics.Density;
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color)
            => new global::Android.Graphics.Color((int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255), (int)(color.A * 255));
    }
}
