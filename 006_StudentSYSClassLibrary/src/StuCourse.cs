/*
 * Holds one row of the stucourse table, linking a student id to a course id along with a score and
 * a test number. StuCourseDAO reads and writes it field by field. Scid is filled only by
 * StuCourseDAO.SelectOne, and Add never writes it.
 */
namespace StudentSYS.ClassLibrary
{
    public class StuCourse
    {
        private int scid;
        private string stuid;
        private int courseid;
        private int score;
        private int testnum;

        public int Scid
        {
            get { return scid; }
            set { scid = value; }
        }
        public string Stuid
        {
            get { return stuid; }
            set { stuid = value; }
        }
        public int Courseid
        {
            get { return courseid; }
            set { courseid = value; }
        }
        public int Score
        {
            get { return score; }
            set { score = value; }
        }
        public int Testnum
        {
            get { return testnum; }
            set { testnum = value; }
        }
        public StuCourse()
        {

        }
        /// <summary>
        /// Sets every field at once. The parameterless constructor leaves the numbers at zero and
        /// Stuid null.
        /// </summary>
        public StuCourse(int scid, string stuid, int courseid, int score, int testnum)
        {
            this.scid = scid;
            this.stuid = stuid;
            this.courseid = courseid;
            this.score = score;
            this.testnum = testnum;
        }
    }
}
