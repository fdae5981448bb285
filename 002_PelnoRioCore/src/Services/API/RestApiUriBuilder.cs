/*
 * Builds a web service request Uri from settable properties. ToUri picks, by EncodeMode, one
 * function that turns each Query pair into "key=value" text and one that assembles the Uri. It
 * runs every pair through the first and hands the list to the second, which adds a base path
 * chosen by ServiceVersion. Only values are escaped, never keys. The needed properties must be set
 * before ToUri, which builds afresh on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using MvvmCross;
using PelnoRio.Core.Models.API;

namespace PelnoRio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public class RestApiUriBuilder
    {
        public RestApiUriBuilder()
        {
        }

        public string WebServiceURI { get; set; }
        public SeldenorWebServiceVersion ServiceVersion { get; set; }
        public Dictionary<string, string> Query { get; set; }
        public UrlEncodeMode EncodeMode { get; set; }
        public string Domain { get; set; }

        public Uri ToUri()
        {
            Func<KeyValuePair<string, string>, string> createParamFromKvp;
            Func<IList<string>, Uri> createUri;
            // The three escaping modes share CreateEncodedUri and differ only in how values are
            // escaped; None pairs raw text with a string-built Uri.
            switch (EncodeMode)
            {
                case UrlEncodeMode.UrlEncoded:
                    createParamFromKvp = CreateEncodedParameterFromPair;
                    createUri = CreateEncodedUri;
                    break;
                case UrlEncodeMode.EscapedUriString:
                    createParamFromKvp = CreateEscapedParameterFromPair;
                    createUri = CreateEncodedUri;
                    break;
                case UrlEncodeMode.EscapedDataString:
                    createParamFromKvp = CreateEscapedDataParameterFromPair;
                    createUri = CreateEncodedUri;
                    break;
                case UrlEncodeMode.None:
                    createParamFromKvp = CreateUnencodedParameterFromPair;
                    createUri = CreateUnencodedUri;
                    break;
                default:
                    throw new NotSupportedException($"UrlEncodeMode {EncodeMode} is not supported");
            }

            // A null Query makes Select throw ArgumentNullException, and an empty one yields no
            // parameters. Parameter order follows the dictionary's enumeration.
            var queryParams = Query.Select(createParamFromKvp).ToList();

            return createUri(queryParams);
        }

        public override string ToString()
        {
            return ToUri().ToString();
        }

        private string CreateEncodedParameterFromPair(KeyValuePair<string, string> p)
        {
            // UrlEncode turns spaces into '+' and escapes reserved characters, e.g. "a b&c"
            // becomes "a+b%26c".
            return $"{p.Key}={HttpUtility.UrlEncode(p.Value)}";
        }

        private string CreateEscapedParameterFromPair(KeyValuePair<string, string> p)
        {
            // EscapeUriString leaves reserved characters such as '&', '=' and '?' as they are, so
            // they reach the query unchanged.
            return $"{p.Key}={Uri.EscapeUriString(p.Value)}";
        }

        private string CreateEscapedDataParameterFromPair(KeyValuePair<string, string> p)
        {
            // EscapeDataString escapes reserved characters too, with spaces as %20: "a b&c"
            // becomes "a%20b%26c".
            return $"{p.Key}={Uri.EscapeDataString(p.Value)}";
        }
        
        private Uri CreateEncodedUri(IList<string> queryParams)
        {
            string baseUri;
            // With WebServiceURI "X" this gives "X/RestAPI", "X/webapi/d/" for WebAPIv1 with
            // Domain "d", or "X/webapi/v2/default".
            switch (ServiceVersion)
            {
                case SeldenorWebServiceVersion.RestAPI:
                    baseUri = WebServiceURI + "/RestAPI";
                    break;
                case SeldenorWebServiceVersion.WebAPIv1:
                    if (string.IsNullOrEmpty(Domain))
                    {
                        throw new InvalidOperationException("Domain must be non-empty string");
                    }
                    baseUri = WebServiceURI + "/webapi/" + Domain + "/";
                    break;
                case SeldenorWebServiceVersion.WebAPIv2:
                    baseUri = WebServiceURI + "/webapi/v2/default";
                    break;
                default:
                    throw new NotSupportedException($"Service {ServiceVersion} is not supported");
            }

            // The parameters are joined with '&' into UriBuilder's Query, and the resulting Uri
            // carries the leading '?' only when that query is non-empty.
            var uriBuilder = new UriBuilder(baseUri)
            {
                Query = String.Join("&", queryParams)
            };

            return uriBuilder.Uri;
        }

        private string CreateUnencodedParameterFromPair(KeyValuePair<string, string> p)
        {
            return p.Key + "=" + p.Value;
        }

        private Uri CreateUnencodedUri(IList<string> queryParams)
        {
            // Uses the same base paths as CreateEncodedUri but assembles them as plain text. The
            // Uri constructor still parses the result and throws UriFormatException when it is not
            // a valid absolute URI.
            var uriBuilder = new StringBuilder();
            switch (ServiceVersion)
            {
                case SeldenorWebServiceVersion.RestAPI:
                    uriBuilder.Append(WebServiceURI);
                    uriBuilder.Append("/RestAPI");
                    break;
                case SeldenorWebServiceVersion.WebAPIv1:
                    if (string.IsNullOrEmpty(Domain))
                    {
                        throw new InvalidOperationException("Domain must be non-empty string");
                    }
                    uriBuilder.Append(WebServiceURI);
                    uriBuilder.Append("/webapi/");
                    uriBuilder.Append(Domain);
                    uriBuilder.Append('/');
                    break;
                case SeldenorWebServiceVersion.WebAPIv2:
                    uriBuilder.Append(WebServiceURI);
                    uriBuilder.Append("/webapi/v2/default");
                    break;
                default:
                    throw new NotSupportedException($"Service {ServiceVersion} is not supported");
            }

            // The '?' is added only when there are parameters, and '&' goes before every one after
            // the first, e.g. ["a=1","b=2"] gives "?a=1&b=2".
            if (queryParams.Any())
            {
                uriBuilder.Append('?');
                for (var i = 0; i < queryParams.Count; i++)
                {
                    if (i != 0)
                    {
                        uriBuilder.Append('&');
                    }
                    uriBuilder.Append(queryParams[i]);
                }
            }

            return new Uri(uriBuilder.ToString());
        }
    }
}
