/*
 * Carries extra text lines for one SSCC code, split into loading and unloading lines, both
 * serialized as JSON.
 */
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    [JsonObject(MemberSerialization.OptIn)]
    public interface ISsccExtraInfo
    {
        [JsonProperty]
        string[] SsccLinesLoading { get; set; }

        [JsonProperty]
        string[] SsccLinesUnloading { get; set; }
    }
}
