namespace BrivaVan.Services.Common
{
    /// <summary>
    /// The build type this assembly was compiled as.
    /// </summary>
    public static class AppVersion
    {
#if DEBUG
        public static bool IsDEBUG => true;
#else
        public static bool IsDEBUG => false;
#endif

        public static bool IsRELEASE => !IsDEBUG;
    }
}
