// Stand-in for Plugin.Multilingual (the default implementation).
using System.Globalization;
using Plugin.Multilingual.Abstractions;

namespace Plugin.Multilingual
{
    /// <summary>
    /// The device language is the process's UI culture when created; setting the current
    /// language also makes it the UI culture of this and later threads.
    /// </summary>
    public class MultilingualImplementation : IMultilingual
    {
        private CultureInfo _currentCultureInfo;

        public MultilingualImplementation()
        {
            DeviceCultureInfo = CultureInfo.CurrentUICulture;
            _currentCultureInfo = DeviceCultureInfo;
        }

        public CultureInfo DeviceCultureInfo { get; }

        public CultureInfo CurrentCultureInfo
        {
            get => _currentCultureInfo;
            set
            {
                _currentCultureInfo = value;
                CultureInfo.CurrentUICulture = value;
                CultureInfo.DefaultThreadCurrentUICulture = value;
            }
        }
    }
}
