/*
 * Adds string helpers: substring search with a chosen comparison, a check for a string made of one
 * repeated character, matching a numeric string against allowed values by hundreds or tens,
 * breaking text into fixed-width lines, finding the first non-space character, spotting image file
 * extensions, and converting bare LF line breaks to CRLF.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

using MvvmCross;
using System.IO;

namespace PelnoRio.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public static class StringExtentions
    {
        /// <summary>
        /// E.g. with OrdinalIgnoreCase "Abc".Contains("B", ...) is true; an empty toCheck is always
        /// found because IndexOf returns 0.
        /// </summary>
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            return source.IndexOf(toCheck, comp) >= 0;
        }

        /// <summary>
        /// True only for a non-empty string made entirely of c, e.g. "---" with '-'; a null input
        /// throws NullReferenceException on Length.
        /// </summary>
        public static bool IsOnlyOneChar(this string input, char c)
        {
            // null or empty string is not allowed
            if (input.Length == 0)
            {
                return false;
            }

            // are there any other characters than c in input
            for (var i = 0; i < input.Length; i++)
            {
                if (input[i] != c)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Matches when the parsed number equals an allowed value rounded down to its hundred, or
        /// shares its ten. E.g. allowed 250: "200" matches (250 crops to 200), "255" matches (both
        /// crop to 250), "260" does not; null, non-numeric input or no allowed values give false.
        /// </summary>
        public static bool IsInAllowedRange(this string value, int[] allowedValues)
        {
            if (allowedValues is null || allowedValues.Length == 0)
            {
                return false;
            }

            if (int.TryParse(value, out var intValue))
            {
                foreach (var allowedValue in allowedValues)
                {
                    if (intValue == Crop(allowedValue, 100))
                    {
                        return true;
                    }

                    if (Crop(intValue, 10) == Crop(allowedValue, 10))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Rounds toward zero to a multiple of om because % keeps the sign, e.g. Crop(257, 10) is
        /// 250 and Crop(-15, 10) is -10.
        /// </summary>
        private static int Crop(int valueToCrop, int om)
        {
            return valueToCrop - (valueToCrop % om);
        }

        /// <summary>
        /// Inserts Environment.NewLine after every chunkSize characters, e.g. "abcdefg" with 3
        /// gives "abc", "def" and "g" on separate lines; null, empty and short-enough texts come
        /// back unchanged.
        /// </summary>
        public static string Split(this string text, int chunkSize)
        {
            if (text is null)
            {
                return null;
            }

            if (text == string.Empty)
            {
                return string.Empty;
            }

            if (text.Length <= chunkSize)
            {
                return text;
            }

            var result = new StringBuilder();

            for (var i = 0; i < text.Length; i += chunkSize)
            {
                result.Append(text.Substring(i, Math.Min(chunkSize, text.Length - i)));
                // Skips the separator after the last chunk, so the result never ends with a line
                // break.
                if (i + chunkSize < text.Length)
                {
                    result.Append(Environment.NewLine);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Returns the first character that is not a plain space, e.g. "  abc" gives 'a'; tabs and
        /// other whitespace count as characters, and null, empty or all-space input gives null.
        /// </summary>
        public static char? GetCharacterGroup(this string self)
        {
            if (self != null)
            {
                foreach (var c in self)
                {
                    if (c != ' ')
                    {
                        return c;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Lowercasing makes the test case-insensitive, so "A.JPG" counts; only .jpg, .jpeg and
        /// .png match, and a null path throws because GetExtension returns null.
        /// </summary>
        public static bool IsImagePath(this string self)
        {
            var ext = Path.GetExtension(self).ToLower();
            return ext == ".jpg" || ext == ".jpeg" || ext == ".png";
        }

        /// <summary>
        /// The lookbehind replaces only LF not already preceded by CR, so existing CRLF pairs stay
        /// single, e.g. "a\nb\r\nc" becomes "a\r\nb\r\nc".
        /// </summary>
        public static string ToWindowsLineBreak(this string self)
        {
            return Regex.Replace(self, "(?<!\r)\n", "\r\n");
        }
    }
}
