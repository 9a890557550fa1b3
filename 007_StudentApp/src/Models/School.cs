/*
 * Plain value containers for a school's details. SchoolInformationModel nests an Address, a
 * Telephone, a Fax and an Email, each with its own ID. None of these types contains logic.
 */
namespace StudentApp.Models
{
    public class SchoolInformationModel
    {
        public int ID { get; set; }
        public string SchoolName { get; set; }
        public int LEAID { get; set; }
        /// <summary>
        /// Typed as object, so it can hold a value of any kind. Readers must check its runtime type
        /// before using it.
        /// </summary>
        public object EstablishmentNumber { get; set; }
        public Address Address { get; set; }
        public object UniqueReferenceNumber { get; set; }
        public Telephone Telephone { get; set; }
        public Fax Fax { get; set; }
        public Email Email { get; set; }
        public string WebsiteURL { get; set; }
        public string Hos { get; set; }
    }

    public class Address
    {
        public int ID { get; set; }
        public string PostCode { get; set; }
        public int NationalityID { get; set; }
        public string Town { get; set; }
        public string Locality { get; set; }
        public string Street { get; set; }
        public string FlatNameNumber { get; set; }
        public string BuildingNameNumber { get; set; }
        public string AdministrativeArea { get; set; }
        public bool IsValidated { get; set; }
        public string CouncilTaxReference { get; set; }
        public string UPRN { get; set; }
        public string FormattedAddress { get; set; }
    }

    public class Telephone
    {
        public int ID { get; set; }
        public string Number { get; set; }
        public int DeviceType { get; set; }
    }

    /// <summary>
    /// Fax has the same fields as Telephone but is a separate type, so the two cannot be swapped in
    /// code.
    /// </summary>
    public class Fax
    {
        public int ID { get; set; }
        public string Number { get; set; }
        public int DeviceType { get; set; }
    }

    public class Email
    {
        public int ID { get; set; }
        public string Address { get; set; }
    }
}
