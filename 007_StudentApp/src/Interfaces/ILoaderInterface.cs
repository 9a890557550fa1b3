namespace StudentApp.Interfaces
{
    /// <summary>
    /// The busy indicator shown over the page while data loads; the platform registers it with
    /// DependencyService.
    /// </summary>
    public interface ILoaderInterface
    {
        void Show(string message = "");

        void Hide();
    }
}
