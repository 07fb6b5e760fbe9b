namespace BrivaVan.Settings
{
    /// <summary>
    /// Which of the two apps is running; set by App or ManagerApp when they start.
    /// </summary>
    public static class CurrentApp
    {
        public static AppName Name { get; set; }
    }
}
