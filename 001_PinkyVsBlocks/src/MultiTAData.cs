namespace PinkyVsBlocks
{
    /// <summary>
    /// Holds two player tags and a time stored as text.
    /// </summary>
    public struct MultiTAData
    {
        public string Gametag1;
        public string Gametag2;
        public string Time;
    }
}
