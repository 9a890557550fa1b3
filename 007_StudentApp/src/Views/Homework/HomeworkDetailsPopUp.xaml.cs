/*
 * Describes one file attached to a homework submission: its bytes, an optional string form, its
 * name, an upload flag and a resource ID. It derives a display size in megabytes and an icon image
 * name from the file extension. Both are recomputed on each read, so they follow later changes to
 * FileData and FileName.
 */
using System;

namespace StudentApp.Views.Homework
{
    public class FileUploadModel
    {

        public string FileDataString { get; set; } = "";
        public byte[] FileData { get; set; }
        public bool IsAlreadyUploaded { get; set; }
        public int HomeworkSubmissionResourceID { get; set; }

        /// <summary>
        /// A null FileData gives 0, so a file with no loaded bytes shows a size of zero.
        /// </summary>
        public double FileSizeInMB
        {
            get
            {
                if (FileData == null)
                {
                    return 0;
                }
                else
                {
                    return GetFileSizeInMB(FileData.Length);
                }
            }
        }
        public string FileName { get; set; } = "";

        public string Icon
        {
            get
            {
                return GetFileTypeIcon(FileName);
            }
        }

        public static string GetFileTypeIcon(string name)
        {
            string icon = "ic_file.png";
            try
            {
                if (string.IsNullOrEmpty(name))
                    return icon;

                string[] fileNames = name.Split('.');
                // Only the text after the last dot counts. A name with no dot becomes the whole
                // name with a dot in front, which falls to the default icon.
                string extentionName = "."+fileNames[fileNames.Length-1];
                // ToLower makes the match case-insensitive, so "Report.PDF" gets the PDF icon.
                switch (extentionName.ToLower())
                {
                    case ".doc":
                    case ".docx":
                        icon = "ic_file_word.png";
                        break;
                    case ".pdf":
                        icon = "ic_file_pdf.png";
                        break;
                    case ".xls":
                    case ".xlsx":
                        icon = "ic_file_excel.png";
                        break;
                    case ".jpg":
                    case ".jpeg":
                    case ".png":
                        icon = "ic_file_image.png";
                        break;
                    case ".ppt":
                    case ".pptx":
                        icon = "ic_file_ppt.png";
                        break;
                    // CSV files share the Excel icon with .xls and .xlsx.
                    case ".csv":
                        icon = "ic_file_excel.png";
                        break;
                    case ".txt":
                        icon = "ic_file_text.png";
                        break;
                    default:
                        icon = "ic_file.png";
                        break;
                }
            }catch
            {
                // Any exception falls back to the generic file icon.
                return icon;
            }
            return icon;
        }

        private double GetFileSizeInMB(double byteCount)
        {
            try
            {
                // Divides by 1024 × 1024 and rounds to two places, so 1572864 bytes gives 1.5.
                double myvar = Math.Round(byteCount / 1048576, 2);
                return myvar;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
