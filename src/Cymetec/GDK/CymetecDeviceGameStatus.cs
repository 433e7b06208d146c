namespace Cymetec.GDK
{
    public enum CymetecDeviceGameStatus
    {
        /// <summary>
        /// Empty is 0, the default. Request is 1, and Playing through OpponentWon run from 2
        /// to 10.
        /// </summary>
        DeviceGameStatusEmpty = 0,
        DeviceGameStatusRequest,
        DeviceGameStatusPlaying,
        DeviceGameStatusDeviceRejected,
        DeviceGameStatusOpponentRejected,
        DeviceGameStatusDeviceWon,
        DeviceGameStatusDeviceLost,
        DeviceGameStatusTied,
        DeviceGameStatusDeviceResigned,
        DeviceGameStatusOpponentResigned,
        DeviceGameStatusOpponentWon,
    }
    
}
