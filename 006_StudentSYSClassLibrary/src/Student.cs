/*
 * Holds one row of the student table as a plain data object, including the password column.
 * StudentDAO fills it from queries and uses its values as statement parameters. Login and
 * Updatepsd read only Stuid and Password, so a partly filled Student is enough for those calls.
 */
namespace StudentSYS.ClassLibrary
{
    public class Student
    {
        private string stuid;
        private string stuname;
        private string stuclass;
        private string studept;
        private string sex;
        private string password;

        public string Stuid
        {
            get { return stuid; }
            set { stuid = value; }
        }
        public string Stuname
        {
            get { return stuname; }
            set { stuname = value; }
        }
        public string Stuclass
        {
            get { return stuclass; }
            set { stuclass = value; }
        }
        public string Studept
        {
            get { return studept; }
            set { studept = value; }
        }
        public string Sex
        {
            get { return sex; }
            set { sex = value; }
        }
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public Student()
        {

        }
        /// <summary>
        /// Sets every field at once. The parameterless constructor leaves all strings null, and
        /// DBConn.Param turns them into empty strings when they are written.
        /// </summary>
        public Student(string stuid, string stuname, string stuclass, string studept, string sex, string password)
        {
            this.stuid = stuid;
            this.stuname = stuname;
            this.stuclass = stuclass;
            this.studept = studept;
            this.sex = sex;
            this.password = password;


        }
    }
}
