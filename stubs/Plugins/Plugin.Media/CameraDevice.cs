// Stand-in for Xam.Plugin.Media (CameraDevice).
namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear,
        Front
    }
}
