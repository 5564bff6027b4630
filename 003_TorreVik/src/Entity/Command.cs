/*
 * JSON shape of one command entry, mapped from upper-case keys such as TYPE and CMD_VAL.
 */
using Newtonsoft.Json;

namespace TorreVik.Entity
{
    public class Command
    {
        [JsonProperty("TYPE")]
        public string Type;

        [JsonProperty("CMD_VAL")]
        public int[] CommandValue;

        [JsonProperty("DATA_LEN")]
        public int DataLen;

        [JsonProperty("RECV_PACKET_LEN")]
        public int RecvPacketLen;
    }
}
