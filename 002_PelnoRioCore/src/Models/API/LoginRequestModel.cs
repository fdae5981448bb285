/*
 * Carries the user name and password sent for a login, which Json.NET writes under the lower-case
 * keys username and password. Two requests with the same credentials are equal and hash alike.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PelnoRio.Core.Models.API
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class LoginRequestModel
    {
        [JsonProperty("username")]
        public string Username { get; }

        [JsonProperty("password")]
        public string Password { get; }

        public LoginRequestModel(string username, string password)
        {
            this.Username = username;
            this.Password = password;
        }

        public override bool Equals(object obj)
        {
            var model = obj as LoginRequestModel;
            return model != null &&
                   Username == model.Username &&
                   Password == model.Password;
        }

        /// <summary>
        /// Mixes both fields with the usual multiply-and-add scheme.
        /// EqualityComparer&lt;string&gt;.Default gives 0 for a null string instead of throwing, so
        /// a request missing either value still hashes.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 568732665;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Username);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Password);
            return hashCode;
        }
    }
}
