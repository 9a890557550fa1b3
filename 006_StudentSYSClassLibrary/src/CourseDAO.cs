/*
 * Maps Course objects to SQL statements on the course table. Each method creates its own DBConn,
 * binds values through DBConn.Param and passes the statement to one of DBConn's execute helpers,
 * so every call opens and closes its own connection and no state is kept between calls. Writes
 * return true only when at least one row changed. Reads return either a single Course or a
 * DataSet.
 */
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;


namespace StudentSYS.ClassLibrary
{
    public class CourseDAO
    {
        /// <summary>
        /// The course id is taken from the object and written explicitly together with the other
        /// four columns.
        /// </summary>
        public bool Add(Course course)
        {
            DBConn dbconn = new DBConn();

            string sql = "insert into course(courseid,coursename,teacherid,coursecredit,term)values(@courseid,@coursename,@teacherid,@coursecredit,@term)";
            SqlParameter[] parameters = {
                DBConn.Param("@courseid", course.Courseid),
                DBConn.Param("@coursename", course.Coursename),
                DBConn.Param("@teacherid", course.Teacherid),
                DBConn.Param("@coursecredit", course.Coursecredit),
                DBConn.Param("@term", course.Term)
            };
            bool isSuccess = dbconn.Update(sql, parameters);
            return isSuccess;
        }
        /// <summary>
        /// 修改一门课程
        /// </summary>
        /// <param name="newCourse"></param>
        public bool Update(Course newCourse)
        {
            DBConn dbconn = new DBConn();

            // Every column except courseid is overwritten from newCourse. courseid only picks the
            // row, so a Course whose id matches no row changes nothing and returns false.
            string sql = "update course set  coursename=@coursename,teacherid=@teacherid" +
                ",coursecredit=@coursecredit,term=@term where courseid=@courseid";
            SqlParameter[] parameters = {
                DBConn.Param("@coursename", newCourse.Coursename),
                DBConn.Param("@teacherid", newCourse.Teacherid),
                DBConn.Param("@coursecredit", newCourse.Coursecredit),
                DBConn.Param("@term", newCourse.Term),
                DBConn.Param("@courseid", newCourse.Courseid)
            };

            bool isSuccess = dbconn.Update(sql, parameters);
            return isSuccess;
        }
        /// <summary>
        /// 用于删除课程
        /// </summary>
        /// <param name="courseid"></param>
        public bool Delete(string courseid)
        {
            DBConn dbconn = new DBConn();
            string sql = "delete from course where courseid=@courseid";
            // The id arrives as a string here, while SelectOne takes an int. In both cases the
            // value is sent as a parameter and compared by the database.
            SqlParameter[] parameters = { DBConn.Param("@courseid", courseid) };
            bool isSuccess = dbconn.Update(sql, parameters);
            return isSuccess;
        }
        /// <summary>
        /// 用于查询单门课程
        /// </summary>
        /// <param name="courseid">courseid为参数</param>
        /// <returns>返回一个课程对象course</returns>
        public Course SelectOne(int courseid)
        {

            DBConn dbconn = new DBConn();
            string sql = "select coursename,teacherid,coursecredit,term from course where courseid=@courseid";
            SqlParameter[] parameters = { DBConn.Param("@courseid", courseid) };
            Course course = new Course();

            // Disposing the reader also closes the connection, because SelectReader runs the
            // command with CommandBehavior.CloseConnection.
            using (SqlDataReader dr = dbconn.SelectReader(sql, parameters))
            {
                // Only the first matching row is read. If none matches, the returned Course holds
                // just the requested id, with null strings and zero credit.
                if (dr.Read())
                {
                    course.Coursename = dr.GetString(0);
                    course.Teacherid = dr.GetString(1);
                    course.Coursecredit = dr.GetInt32(2);
                    course.Term = dr.GetString(3);
                }
            }
            // The id comes from the argument, not from the row, so it is filled in even when no
            // row was found.
            course.Courseid = courseid;

            return course;
        }
        /// <summary>
        /// 用于显示所有的课程信息
        /// </summary>
        /// <returns>返回一个表数据集</returns>
        public DataSet Select()
        {
            DBConn dbconn = new DBConn();


            string sql = "select * from course";
            DataSet ds = new DataSet();
            // The DataSet created above is replaced by the one SelectDataset returns, and the rows
            // are in its first table.
            ds = dbconn.SelectDataset(sql);

            return ds;
        }


    }
}
