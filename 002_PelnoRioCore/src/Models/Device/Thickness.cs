namespace PelnoRio.Core.Models.Device
{
    using MvvmCross;

    /// <summary>
    /// Insets on the four sides; the default has all four at zero.
    /// </summary>
    [Preserve(AllMembers = true)]
    public struct Thickness<T>
    {
        public T Left { get; set; }
        public T Top { get; set; }
        public T Right { get; set; }
        public T Bottom { get; set; }
    }
}
