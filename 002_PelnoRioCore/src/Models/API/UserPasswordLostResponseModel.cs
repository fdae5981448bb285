/*
 * Maps a result text and a success flag, the same keys as the top level of LoginResponseModel but
 * without its data block.
 */
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public class UserPasswordLostResponseModel
    {
        [JsonProperty("result")]
        public string Result { get; set; }

        [JsonProperty("isSuccess")]
        public bool IsSuccess { get; set; }
    }
}
