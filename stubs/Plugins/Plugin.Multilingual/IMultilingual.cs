// Stand-in for Plugin.Multilingual (IMultilingual).
using System.Globalization;

namespace Plugin.Multilingual.Abstractions
{
    /// <summary>
    /// The language the app shows and the device's own language.
    /// </summary>
    public interface IMultilingual
    {
        CultureInfo CurrentCultureInfo { get; set; }

        CultureInfo DeviceCultureInfo { get; }
    }
}
