/*
 * Carries a report file's path, extension and encryption flag, all set by the constructor.
 */
using System;

namespace StudentApp.DataAccess
{
    public class StudentReportDetailsRequestModel
    {
        public String filePath;
        public String fileExtension;
        public Boolean IsEncrypted;

        /// <summary>
        /// Only the path is required; extension defaults to "PDF" and encryption to true.
        /// </summary>
        public StudentReportDetailsRequestModel(String _filePath, String _fileExtension = "PDF", Boolean _IsEncrypted = true)
        {
            filePath = _filePath;
            fileExtension = _fileExtension;
            IsEncrypted = _IsEncrypted;
        }
    }
}
