namespace PelnoRio.Core.Models.Validations.Base
{
    /// <summary>
    /// One check of a value, with the message shown when it fails.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }

        bool Check(T value);
    }
}
