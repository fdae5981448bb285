// Stand-in for Seldenor.HttpClient.Extensions.Core (not served here): sets an HttpClient's
// User-Agent from the app and the device, e.g. "PelnoRio/1.2.3 (Android 13.0; Pixel-7)".
using System.Linq;
using System.Text;
using Xamarin.Essentials.Interfaces;

namespace Seldenor.HttpClient.Extensions.Core
{
    public static class HttpClientExtensions
    {
        /// <summary>
        /// Replaces the client's default User-Agent with "{app name}/{app version} ({platform} {OS version}; {model})".
        /// </summary>
        public static System.Net.Http.HttpClient SetUserAgent(this System.Net.Http.HttpClient client, IDeviceInfo deviceInfo, IAppInfo appInfo)
        {
            var product = Token(appInfo?.Name, "App") + "/" + Token(appInfo?.VersionString, "0");
            var comment = string.Join("; ", new[]
                {
                    Comment(deviceInfo?.Platform.ToString()) + " " + Comment(deviceInfo?.VersionString),
                    Comment(deviceInfo?.Model)
                }.Select(part => part.Trim()).Where(part => part.Length > 0));

            var headers = client.DefaultRequestHeaders;
            headers.Remove("User-Agent");
            headers.TryAddWithoutValidation("User-Agent", comment.Length > 0 ? $"{product} ({comment})" : product);
            return client;
        }

        /// <summary>An RFC 9110 token: characters outside tchar become '-'.</summary>
        private static string Token(string value, string fallback)
        {
            if (string.IsNullOrWhiteSpace(value))
                return fallback;
            var builder = new StringBuilder();
            foreach (var c in value.Trim())
                builder.Append(c < 128 && (char.IsLetterOrDigit(c) || "!#$%&'*+-.^_`|~".IndexOf(c) >= 0) ? c : '-');
            return builder.ToString();
        }

        /// <summary>Text for a comment: printable ASCII without parentheses, backslash or ';'.</summary>
        private static string Comment(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return "";
            var builder = new StringBuilder();
            foreach (var c in value.Trim())
                builder.Append(c >= 32 && c < 127 && "()\\;".IndexOf(c) < 0 ? c : '-');
            return builder.ToString();
        }
    }
}
