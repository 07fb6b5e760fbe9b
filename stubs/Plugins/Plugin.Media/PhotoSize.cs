// Stand-in for Xam.Plugin.Media (PhotoSize).
namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Full
    }
}
