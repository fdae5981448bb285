using MvvmCross;
using Xamarin.Essentials.Interfaces;

namespace PelnoRio.Core.Adapters
{
    /// <summary>
    /// A preferences store kept only in memory, used when the login is not to be saved.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IInMemorySettings : IPreferences
    {
    }
}
