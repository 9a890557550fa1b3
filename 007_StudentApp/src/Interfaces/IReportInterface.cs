namespace StudentApp.Interfaces
{
    /// <summary>
    /// Saves a downloaded file (a report, homework or lesson resource, attachment) under its name
    /// and opens it in the device's viewer.
    /// </summary>
    public interface IReportInterface
    {
        /// <param name="fileData">The file's content as base64 text, as the services send it.</param>
        void ReportLoad(string fileData, string fileName);

        void ReportLoad(byte[] fileData, string fileName);
    }
}
