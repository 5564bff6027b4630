/*
 * JSON-mapped settings with COM, ATTN, ADDR and LEN_INDEX integers and a COMMAND array of strings.
 */
using Newtonsoft.Json;

namespace TorreVik.Entity
{
    public class PacketFormat
    {
        [JsonProperty("COM")]
        public int Com;
        [JsonProperty("ATTN")]
        public int Attn;
        [JsonProperty("ADDR")]
        public int Addr;
        [JsonProperty("LEN_INDEX")]
        public int LenIndex;
        [JsonProperty("COMMAND")]
        public string[] Command;
    }
}
