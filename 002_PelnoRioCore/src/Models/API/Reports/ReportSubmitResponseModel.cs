/*
 * Maps the reply to a report submission: a message text, a numeric message id and a success flag.
 */
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API.Reports
{
    [Preserve(AllMembers = true)]
    public class ReportSubmitResponseModel
    {
        [JsonProperty("Msg")]
        public string Message { get; set; }

        [JsonProperty("MsgID")]
        public int MessageId { get; set; }

        [JsonProperty("Successful")]
        public bool Successful { get; set; }
    }
}
