// Stand-in for Xam.Plugin.Media (VideoQuality).
namespace Plugin.Media.Abstractions
{
    public enum VideoQuality
    {
        Medium
    }
}
