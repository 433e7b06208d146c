/*
 * Reports a device's bundle platform, device type and resolution as read-only properties.
 */
namespace Cymetec.GDK
{
    public interface AssetDeviceInfo
    {
        BundlePlatform Platform { get; }
        MobileDeviceType MobileDeviceType { get; }
        DeviceResolution DeviceResolution { get; }
    }
}
