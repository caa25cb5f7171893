namespace SYRATO.SELLEZO.ServerApp_.ViewModels
{
    /// <summary>
    /// Model type of the start page; the page loads all its figures itself (Home/GetOverview*).
    /// </summary>
    public class HomeViewModel
    {
    }
}
