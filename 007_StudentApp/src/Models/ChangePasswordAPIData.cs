/*
 * Plain data carrier for a school, a user name, a postal address, contact details, a password and
 * an exception message. It has no behaviour; each value is read and written directly through its
 * property.
 */
namespace StudentApp.Models
{
    public class ChangePasswordAPIData
    {
        private string _textColor;
        private int _deleteButtonValue;
        private string _backgroundColor = string.Empty;
        private string _image = string.Empty;

        public string SchoolID { get; set; }
        public string UserName { get; set; }
        public string Street { get; set; }
        public string Town { get; set; }
        public string BuildingNameNumber { get; set; }
        public string AdministrativeArea { get; set; }
        public string PostCode { get; set; }

        public string EmailAddress { get; set; }
        public string Number { get; set; }
        public string SchoolName { get; set; }
        public string ExceptionMsg { get; set; }
        public string Password { get; set; }

    }
}
