/*
 * Renders an IndeterminateProgressBar on Android as a horizontal ProgressBar centered inside a
 * thin strip. The bar's color follows the element's Color property, and its animation follows
 * IsRunning. The native hierarchy is built once, when an element arrives and no control exists.
 * The inner ProgressBar is kept in a field because Control is the outer container. Color is
 * applied through tint lists where the API supports them, and otherwise through a source-in filter
 * on the indeterminate drawable.
 */
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using PelnoRio.Droid.Helpers;
using Seldenor.FormsKit.Android;
using PelnoRio.UI.Views;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(IndeterminateProgressBar), typeof(PelnoRio.Droid.Renderers.IndeterminateProgressBarRenderer))]

namespace PelnoRio.Droid.Renderers
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class IndeterminateProgressBarRenderer : ViewRenderer<IndeterminateProgressBar, View>
    {
        private ProgressBar _progressBar;
        
        private ProgressBar NativeControl => _progressBar;

        public IndeterminateProgressBarRenderer(Context context) : base(context)
        {
        }
        
        protected override View CreateNativeControl() => new ProgressBar(Context, null, Android.Resource.Attribute.ProgressBarStyleHorizontal);

        protected override void OnElementChanged(ElementChangedEventArgs<IndeterminateProgressBar> e)
        {
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    // The strip is 4 dp high and the bar is four times that height, centered. For
                    // example, if DpToPx yields 8, a 32-pixel bar sits centered in an 8-pixel
                    // strip, and the frame clips the rest.
                    int stickPx = (int)AndroidExtensions.DpToPx(4, Context);
                    
                    _progressBar = (ProgressBar) CreateNativeControl();
                    // A width of -1 means match-parent, both here and for the strip.
                    _progressBar.LayoutParameters = new FrameLayout.LayoutParams(-1, stickPx * 4)
                    {
                        Gravity = GravityFlags.Center
                    };

                    var parent = new FrameLayout(Context)
                    {
                        LayoutParameters = new ViewGroup.LayoutParams(-1, stickPx)
                    };
                    parent.AddView(_progressBar);
                    
                    // The strip is wrapped in an outer container, which becomes Control and
                    // receives the background tint.
                    var container = new FrameLayout(Context);
                    container.AddView(parent);
                    
                    SetNativeControl(container);
                }

                UpdateColor();
                UpdateIndeterminateStatus();
            }

            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == IndeterminateProgressBar.IsRunningProperty.PropertyName)
            {
                // A change to IsRunning reapplies the color as well as the indeterminate flag.
                UpdateColor();
                UpdateIndeterminateStatus();
            }
            else if (e.PropertyName == IndeterminateProgressBar.ColorProperty.PropertyName)
            {
                UpdateColor();
            }
            else
            {
                base.OnElementPropertyChanged(sender, e);
            }
        }

        private void UpdateColor()
        {
            if (ApiHelper.HasProgressBarIndeterminateTintList)
            {
                NativeControl.IndeterminateTintList = ColorStateList.ValueOf(Element.Color.ToAndroid());
                NativeControl.ProgressBackgroundTintList = ColorStateList.ValueOf(Element.Color.ToAndroid());
                Control.BackgroundTintList = ColorStateList.ValueOf(Color.ParseColor("#FFFFFF"));
            }
            else
            {
                Drawable drawable = NativeControl.IndeterminateDrawable;
                drawable.SetSrcInColorFilter(Element.Color.ToAndroid());
            }
        }

        private void UpdateIndeterminateStatus()
        {
            // When IsRunning is false, this turns off indeterminate mode rather than hiding the
            // bar.
            NativeControl.Indeterminate = Element.IsRunning;
        }
    }
}
