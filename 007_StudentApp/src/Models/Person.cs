/*
 * Maps the people-search response from JSON and prepares staff entries for display. Each Staff
 * entry gets a display name, first letter and placeholder picture from AssignAdditionalProperties,
 * then a real picture from AssignUserImage. PersonList groups Staff under a Heading.
 */
using System;
using System.Collections.Generic;

namespace StudentApp.Models
{
	using Newtonsoft.Json;
	using StudentApp.Helpers;
	using StudentApp.SupportingFiles;
	using StudentApp.ViewModels;
	using System.Collections.Generic;
	using Xamarin.Forms;

	public class PersonAPIResponceModel
	{
		[JsonProperty("Students")]
		public object[] Students { get; set; }

		[JsonProperty("Staff")]
		public List<Staff> Staff { get; set; }

		[JsonProperty("Parents")]
		public object[] Parents { get; set; }

		[JsonProperty("TotalRecordCount")]
		public long TotalRecordCount { get; set; }
	}

	public class Staff:BaseViewModel
	{
		[JsonProperty("Name")]
		public string Name { get; set; }

		[JsonProperty("Value")]
		public long Value { get; set; }

		[JsonProperty("AdditionalProperties")]
		public string AdditionalProperties { get; set; }

		public string NameOnly { get; set; }
		public string FirstLetter { get; set; }

		public ImageSource UserImage { get; set; }

		/// <summary>
		/// Replaces the picture and raises a change for UserImage; call it after
		/// AssignAdditionalProperties, which resets the picture to the placeholder.
		/// </summary>
		public void AssignUserImage(ImageSource imageBase64)
        {
			try
            {
				UserImage =  imageBase64;
				OnPropertyChanged("UserImage");
			}
			catch (Exception ex)
            {
				LoggerHelper.LogException(ex);
			}
        }

		/// <summary>
		/// Takes the text after the first space, e.g. "Mr X Y" gives NameOnly "X Y" and FirstLetter
		/// "X"; a name without spaces is used whole. A name whose only space is at the end gives an
		/// empty NameOnly and leaves FirstLetter unchanged. Exceptions, such as from a null Name,
		/// are logged, not thrown.
		/// </summary>
		public void AssignAdditionalProperties()
		{
			try
			{
				if(Name.Contains(" "))
                {
					NameOnly = Name.Substring(Name.IndexOf(" ") + 1);
				}
				else
                {
					NameOnly = Name;
                }

				if(!String.IsNullOrEmpty(NameOnly))
                {
					FirstLetter = NameOnly.Substring(0, 1);
				}

				UserImage = ImageSource.FromFile("ProfileGrey.png");

			}
			catch (Exception ex)
			{
				LoggerHelper.LogException(ex);
			}
		}

	}

	public class PersonList : List<Staff>
	{
		public string Heading { get; set; }

	}
}
