namespace RSSI_Repeater
{
    /// <summary>
    /// Call state of one repeater channel, kept by channel ID. A class, so the event handlers
    /// change the instance held in the dictionary.
    /// </summary>
    public class ChannelInfo
    {
        public uint channelID;
        public uint deviceID;
        public bool isCalling;

        public ChannelInfo(uint channelID, uint deviceID, bool isCalling)
        {
            this.channelID = channelID;
            this.deviceID = deviceID;
            this.isCalling = isCalling;
        }
    }
}
