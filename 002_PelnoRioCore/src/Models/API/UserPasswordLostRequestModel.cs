/*
 * Request body holding a user name or email and a send2sms flag; the constructor parameter
 * sendToSms feeds the Send2Sms property.
 */
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public class UserPasswordLostRequestModel
    {
        [JsonProperty("userName_or_email")]
        public string UserNameOrEmail { get; }

        [JsonProperty("send2sms")]
        public bool Send2Sms { get; }

        public UserPasswordLostRequestModel(string userNameOrEmail, bool sendToSms)
        {
            UserNameOrEmail = userNameOrEmail;
            Send2Sms = sendToSms;
        }
    }
}
