/*
 * Pairs an integer type code with a stream; Type casts the code to PacketType.
 */
using System;
using System.IO;

namespace ZalriRel
{
    public class Packet
    {
        private int _type;
        private Stream _stream;
        public PacketType Type
        {
            get { return (PacketType)_type; }
        }
    }
}
