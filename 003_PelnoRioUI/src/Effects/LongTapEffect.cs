/*
 * Stores a long-tap command and its parameter on the view itself as attached properties, so one
 * effect class can serve many views; the static Get and Set pairs are the accessor shape
 * Xamarin.Forms needs for XAML.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace PelnoRio.UI.Effects
{
    /// <summary>
    /// Declares attached LongTapCommand and LongTapCommandParameter properties that a platform
    /// effect registered as "PelnoRio.LongTapEffect" reads back.
    /// </summary>
    public class LongTapEffect : RoutingEffect
    {
        /// <summary>
        /// The default literal resolves to null here, so GetCommand returns null on views that
        /// never set a command.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached(
            "LongTapCommand", typeof(ICommand), typeof(LongTapEffect), default);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.CreateAttached(
            "LongTapCommandParameter", typeof(object), typeof(LongTapEffect), null);

        /// <summary>
        /// RoutingEffect resolves this ID to a registered platform effect; if nothing is registered
        /// under it, no native behaviour is attached.
        /// </summary>
        public LongTapEffect() : base("PelnoRio.LongTapEffect")
        {
        }

        public static ICommand GetCommand(BindableObject view)
        {
            return (ICommand) view.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject view, ICommand value)
        {
            view.SetValue(CommandProperty, value);
        }

        public static object GetCommandParameter(BindableObject view)
        {
            return view.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(BindableObject view, object value)
        {
            view.SetValue(CommandParameterProperty, value);
        }
    }
}
