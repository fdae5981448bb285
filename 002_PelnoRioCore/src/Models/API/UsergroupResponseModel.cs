/*
 * Maps a reply with a success flag, an error message and a data block that can carry one value
 * text and a string array. Either part of data is null when its key is missing.
 */
namespace PelnoRio.Core.Models.API
{
    using MvvmCross;
    using Newtonsoft.Json;

    [Preserve(AllMembers = true)]
    public class UsergroupResponseModel
    {
        [JsonProperty("data")]
        public DataModel Data { get; set; }

        [JsonProperty("isSuccess")]
        public bool IsSuccess { get; set; }

        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; set; }

        [Preserve(AllMembers = true)]
        public class DataModel
        {
            [JsonProperty("valueText")]
            public string ValueText { get; set; }

            [JsonProperty("valueArray")]
            public string[] ValueArray { get; set; }
        }
    }
}
