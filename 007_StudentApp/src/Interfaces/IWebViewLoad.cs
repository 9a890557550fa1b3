namespace StudentApp.Interfaces
{
    /// <summary>
    /// Opens a message attachment (base64 content) under its file name in the device's viewer.
    /// </summary>
    public interface IWebViewLoad
    {
        void WebViewLoad(string fileData, string fileName);
    }
}
