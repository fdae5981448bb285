/*
 * Calls a converter's Convert outside a binding, passing null for the target type, parameter and
 * culture, then casts the result to T.
 */
using System;
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public static class ValueConverterExtensions
    {
        public static T SimpleConvert<T>(this IValueConverter converter, object value)
        {
            return (T)converter.Convert(value, null, null, null);
        }
    }
}
