/*
 * Request object parsed from pipe JSON and the reply object built for it; Format holds an
 * MSG_Format value as an int.
 */
using System.Collections.Generic;

namespace TorreVik.Entity
{
    public class Message
    {
        public enum MSG_Format
        {
            INTEGER = 0,
            STRING
        }

        public MSG_DIRECTION Direction { get; set; }
        public string Type { get; set; }
        public List<int> Value { get; set; }
        public byte[] Data { get; set; }

        public int Format { get; set; }
    }
}
