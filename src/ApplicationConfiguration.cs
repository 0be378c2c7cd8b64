namespace TorreNo
{
    /// <summary>
    /// What the .NET 6+ SDK generates for Windows Forms projects, which net48 lacks.
    /// </summary>
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
