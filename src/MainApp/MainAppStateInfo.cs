namespace MainApp
{
    /// <summary>
    /// The main app's part of the local state file (localgamestateinfo.json).
    /// </summary>
    public class MainAppStateInfo
    {
    }
}
