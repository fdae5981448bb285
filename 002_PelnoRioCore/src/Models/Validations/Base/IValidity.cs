namespace PelnoRio.Core.Models.Validations.Base
{
    /// <summary>
    /// Something whose value has been found valid or not.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public interface IValidity
    {
    }
}
