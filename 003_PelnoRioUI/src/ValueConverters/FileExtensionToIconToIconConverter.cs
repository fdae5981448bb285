/*
 * Maps a bound file-extension string to a single display character, looked up in a fixed table
 * that each converter instance builds once. Convert has three separate fallbacks: a null value, a
 * non-string value and an unlisted extension each return a different fixed character. It converts
 * one way only; ConvertBack returns null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class FileExtensionToIconToIconConverter : IValueConverter
    {
        /// <summary>
        /// Keys include the leading dot and use the default case-sensitive comparer, so ".PDF" or
        /// "pdf" misses the table and falls to the unlisted-extension character.
        /// </summary>
        private readonly IDictionary<string, char> _extensionIcons;

        public FileExtensionToIconToIconConverter()
        {
            _extensionIcons = new Dictionary<string, char>
            {
                { ".doc", '\uF1C2' }, { ".docx", '\uF1C2' }, { ".rtf", '\uF1C2' },
                { ".avi", '\uF1C8' }, { ".flv", '\uF1C8' }, { ".mkv", '\uF1C8' }, { ".mp4", '\uF1C8' },
                { ".ppt", '\uF1C4' }, { ".pptx", '\uF1C4' },
                { ".gif", '\uF1C5' }, { ".jpg", '\uF1C5' }, { ".jpeg", '\uF1C5' }, { ".png", '\uF1C5' },
                { ".xls", '\uF1C3' }, { ".xlsx", '\uF1C3' }, { ".csv", '\uF1C3' },
                { ".css", '\uF1C9' }, { ".html", '\uF1C9' }, { ".js", '\uF1C9' }, { ".xml", '\uF1C9' },
                { ".aac", '\uF1C7' }, { ".mp3", '\uF1C7' }, { ".ogg", '\uF1C7' },
                { ".gz", '\uF1C6' }, { ".zip", '\uF1C6' }, { ".rar", '\uF1C6' }, { ".7z", '\uF1C6' },
                { ".pdf", '\uF1C1' },
                { ".txt", '\uF15C' }
            };
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is null)
            {
                // Null gets its own character, distinct from both the non-string result and the
                // unlisted-extension result.
                return '\uF07B';
            }

            if (!(value is string extension))
            {
                return '\0';
            }

            if (_extensionIcons.TryGetValue(extension, out char icon))
            {
                return icon;
            }

            // Example: ".pdf" is found in the table, while ".md" misses it and returns this
            // character.
            return '\uF15B';
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return default;
        }
    }
}
