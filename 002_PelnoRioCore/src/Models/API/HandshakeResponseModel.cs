/*
 * Holds the reply to a handshake call as read by Json.NET. It carries a return code, a message,
 * the server version, a data version number, a success flag and a result string, each under its
 * own JSON key.
 */
using Newtonsoft.Json;
using System;

namespace PelnoRio.Core.Models.API
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class HandshakeResponseModel
    {
        [JsonProperty("ReturnCode")]
        public int ReturnCode { get; set; }

        [JsonProperty("Message")]
        public string Message { get; set; }

        [JsonProperty("ServerVersion")]
        public Version ServerVersion { get; set; }

        [JsonProperty("SeldenorMobileDataVersion")]
        public int SeldenorMobileDataVersion { get; set; }

        [JsonProperty("isSuccess")]
        public bool IsSuccess { get; set; }

        [JsonProperty("Result")]
        public string Result { get; set; }
    }
}
