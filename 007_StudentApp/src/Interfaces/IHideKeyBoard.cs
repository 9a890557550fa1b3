namespace StudentApp.Interfaces
{
    /// <summary>
    /// Closes the on-screen keyboard.
    /// </summary>
    public interface IHideKeyBoard
    {
        void DismissKeyboard();
    }
}
