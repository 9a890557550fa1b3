/*
 * Describes one report file in a list and picks its icon from the file extension. Setting
 * FileExtension stores it and maps it, in any case, to a Word, PDF or Excel image, while image
 * types, unknown types and the initial state use the paperclip.
 */
using StudentApp.ViewModels;
using System;

namespace StudentApp.Models
{
    public class ReportDataModel : BaseViewModel
    {
        public string FileName { get; set; }
        public string Date { get; set; }
        public bool IsEncrypted { get; set; }
        public string FilePath { get; set; }
        private string _icon = "metalpaperclip.png";
        string fileExtension;

        public string Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                SetProperty(ref _icon, value);
            }
        }
        /// <summary>
        /// The value is lower-cased before matching, e.g. "XLSX" gives excel.png, and "csv" also
        /// gives excel.png.
        /// </summary>
        public string FileExtension
		{
			get
			{
				return fileExtension;
			}
			set
			{	
				SetProperty(ref fileExtension, value);

				var extention = FileExtension.ToLower();
				if(extention == "doc")
                {
					Icon = "word.png";
                }
				else if (extention == "docx")
				{
					Icon = "word.png";
				}
				else if (extention == "pdf")
				{
					Icon = "pdf.png";
				}
				else if (extention == "xls")
				{
					Icon = "excel.png";
				}
				else if (extention == "xlsx")
				{
					Icon = "excel.png";
				}
				else if (extention == "jpg")
				{
					Icon = "metalpaperclip.png";
				}
				else if (extention == "jpeg")
				{
					Icon = "metalpaperclip.png";
				}
				else if (extention == "png")
				{
					Icon = "metalpaperclip.png";
				}
				else if (extention == "csv")
				{
					Icon = "excel.png";
				}
				else
                {
					Icon = "metalpaperclip.png";
				}
			}
		}
    }
}
