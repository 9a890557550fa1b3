/*
 * Holds one row of the course table as a plain data object. CourseDAO fills it from query results
 * and reads it back to build insert and update parameters, so each property lines up with the
 * column of the same name.
 */
namespace StudentSYS.ClassLibrary
{
    public class Course
    {
        private int courseid;
        private string coursename;
        private string teacherid;
        private int coursecredit;
        private string term;

        public int Courseid
        {
            get { return courseid; }
            set { courseid = value; }
        }
        public string Coursename
        {
            get { return coursename; }
            set { coursename = value; }
        }
        public string Teacherid
        {
            get { return teacherid; }
            set { teacherid = value; }
        }
        public int Coursecredit
        {
            get { return coursecredit; }
            set { coursecredit = value; }
        }
        public string Term
        {
            get { return term; }
            set { term = value; }
        }

        public Course()
        {

        }
        /// <summary>
        /// Sets every field at once. The parameterless constructor leaves the strings null and the
        /// numbers zero; when such an object is written, DBConn.Param sends each null string as an
        /// empty string.
        /// </summary>
        public Course(int courseid, string coursename, string teacherid, int coursecredit, string term)
        {
            this.courseid = courseid;
            this.coursename = coursename;
            this.teacherid = teacherid;
            this.coursecredit = coursecredit;
            this.term = term;

        }
    }
}
