namespace StudentApp.Interfaces
{
    /// <summary>
    /// Asks the user to rate the app in the store.
    /// </summary>
    public interface IInAppReview
    {
        void LaunchReview();
    }
}
