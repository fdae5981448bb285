// Stand-in for Seldenor.PasswordAutofill.Core (not served here): the adapter through which the app
// tells the platform's password manager that a sign-in succeeded, and the effect that marks an Entry
// as a username or password field. The platform side (Seldenor.PasswordAutofill.Android) provides
// the adapter and resolves the effect.
using Xamarin.Forms;

namespace Seldenor.PasswordAutofill.Core
{
    public interface IPasswordAutofillAdapter
    {
        /// <summary>Commits the filled-in credentials, so the password manager may offer to save them.</summary>
        void Commit();
    }

    public enum TextContentType
    {
        Username,
        Password
    }

    /// <summary>Marks the Entry it is attached to with the kind of credential it holds.</summary>
    public class TextContentTypeEffect : RoutingEffect
    {
        /// <summary>The id a platform effect exports ("ResolutionGroupName.EffectName").</summary>
        public const string EffectId = "Seldenor.TextContentTypeEffect";

        public TextContentTypeEffect() : base(EffectId)
        {
        }

        public TextContentType Type { get; set; }
    }
}
