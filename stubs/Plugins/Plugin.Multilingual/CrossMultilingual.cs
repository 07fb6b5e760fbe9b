// Stand-in for Plugin.Multilingual (CrossMultilingual.Current).
using Plugin.Multilingual.Abstractions;

namespace Plugin.Multilingual
{
    /// <summary>
    /// Holds the multilingual service in use; a platform may set its own.
    /// </summary>
    public static class CrossMultilingual
    {
        public static IMultilingual Current { get; set; } = new MultilingualImplementation();
    }
}
