/*
 * Holds a private list of Packet objects named CriticalPackets.
 */
using System.Collections.Generic;

namespace ZalriRel
{
    public class PacketManager
    {
        private List<Packet> CriticalPackets;
    }
}
