/*
 * Holds one message in a homework conversation, with text, sender, read status and optional
 * attached file data.
 */
using StudentApp.SupportingFiles;
using System.Collections.Generic;

namespace StudentApp.Models
{
	public class HomeworkMessageModel
	{

		public int HomeworkMessageID { get; set; }
		public int HomeworkID { get; set; }
		public int SentByID { get; set; }
		public int StudentID { get; set; }
		public string Instant { get; set; }
		public string Message { get; set; }
		public string SentByName { get; set; }
		public string  ReadStatus { get; set; }
		public bool IsOwner { get; set; }
		public string FileData { get; set; }
		public string FileExtension { get; set; }
		public bool IsDocument { get; set; }
		public List<string> URLs { get; set; }
		/// <summary>
		/// Reading this also overwrites URLs with the list from Global.GetHyperlinks(Message), so
		/// URLs is current only after this property has been read; true when that list has any
		/// entry.
		/// </summary>
		public bool IsHyperlinkMessage
		{
			get
			{
				var allHyperLinks = Global.GetHyperlinks(Message);
				URLs = allHyperLinks;
				if(allHyperLinks.Count > 0)
				{
					return true;
				}
				return false;
            }
        }

    }
}
