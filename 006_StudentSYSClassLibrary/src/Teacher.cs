/*
 * Holds one row of the teacher table as a plain data object. TeacherDAO uses Teacherid and
 * Password for login checks and writes all three fields on insert and update.
 */
namespace StudentSYS.ClassLibrary
{
    public class Teacher
    {
        private string teacherid;
        private string teachername;
        private string password;

        public string Teacherid
        {
            get { return teacherid; }
            set { teacherid = value; }
        }
        public string Teachername
        {
            get { return teachername; }
            set { teachername = value; }
        }
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public Teacher()
        {

        }
        /// <summary>
        /// Sets all three fields. The parameterless constructor leaves them null.
        /// </summary>
        public Teacher(string teacherid, string teachername, string password)
        {
            this.teacherid = teacherid;
            this.teachername = teachername;
            this.password = password;
        }
    }
}
