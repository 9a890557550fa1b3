/*
 * Maps Teacher objects to the teacher table, checks teacher passwords, and lists a teacher's
 * courses and the students enrolled in them. Each method uses its own DBConn and binds values
 * through DBConn.Param. Login guards Updatepsd the same way as for students: the current password
 * must match before the new one is stored. The course queries filter on course.teacherid, so a
 * teacher sees only courses assigned to that id.
 */
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;


namespace StudentSYS.ClassLibrary
{
    public class TeacherDAO
    {
        public bool Add(Teacher teacher)
        {
            DBConn dbconn = new DBConn();

            // All three columns come from the object, and a null name or password is stored as an
            // empty string.
            string sql = "insert into teacher(teacherid,teachername,password)values(@teacherid,@teachername,@password)";
            SqlParameter[] parameters = {
                DBConn.Param("@teacherid", teacher.Teacherid),
                DBConn.Param("@teachername", teacher.Teachername),
                DBConn.Param("@password", teacher.Password)
            };
            bool isSuccess = dbconn.Update(sql, parameters);
            return isSuccess;
        }
        /// <summary>
        /// 修改一个用户
        /// </summary>
        /// <param name="newteacher"></param>
        public bool Update(Teacher newteacher)
        {
            DBConn dbconn = new DBConn();

            // teacherid picks the row, and both name and password are overwritten. Changing only
            // the name therefore still requires passing the current password.
            string sql = "update teacher set  teachername=@teachername,password=@password where teacherid=@teacherid";
            SqlParameter[] parameters = {
                DBConn.Param("@teachername", newteacher.Teachername),
                DBConn.Param("@password", newteacher.Password),
                DBConn.Param("@teacherid", newteacher.Teacherid)
            };

            bool isSuccess = dbconn.Update(sql, parameters);
            return isSuccess;
        }
        /// <summary>
        /// 用于删除用户
        /// </summary>
        /// <param name="teacherid"></param>
        public bool Delete(string teacherid)
        {
            DBConn dbconn = new DBConn();
            string sql = "delete from teacher where teacherid=@teacherid";
            SqlParameter[] parameters = { DBConn.Param("@teacherid", teacherid) };
            bool isSuccess = dbconn.Update(sql, parameters);
            return isSuccess;
        }
        /// <summary>
        /// 用于查询单个用户
        /// </summary>
        /// <param name="teacherid">teacherid为参数</param>
        /// <returns>返回一个用户对象teacher</returns>
        public Teacher SelectOne(string teacherid)
        {

            DBConn dbconn = new DBConn();
            string sql = "select teachername,password from teacher where teacherid=@teacherid";
            SqlParameter[] parameters = { DBConn.Param("@teacherid", teacherid) };
            SqlDataReader dr = dbconn.SelectReader(sql, parameters);

            Teacher teacher = new Teacher();

            // Only the first row is read. With no match, only Teacherid is set below, and name and
            // password stay null.
            if (dr.Read())
            {
                teacher.Teachername = dr.GetString(0);
                teacher.Password = dr.GetString(1);
            }
            // Closing the reader also closes its connection, since SelectReader runs the command
            // with CommandBehavior.CloseConnection.
            dr.Close();
            teacher.Teacherid = teacherid;

            return teacher;
        }
        /// <summary>
        /// 用于显示所有的用户信息
        /// </summary>
        /// <returns>返回一个表数据集</returns>
        public DataSet Select()
        {
            DBConn dbconn = new DBConn();


            string sql = "select * from teacher";
            DataSet ds = new DataSet();
            ds = dbconn.SelectDataset(sql);

            return ds;
        }

        public bool Login(Teacher teacher)
        {
            string sql = "select * from teacher where teacherid=@teacherid and password=@password";
            SqlParameter[] parameters = {
                DBConn.Param("@teacherid", teacher.Teacherid),
                DBConn.Param("@password", teacher.Password)
            };
            DBConn dbconn = new DBConn();

            // A row exists only when both id and password match. Disposing the reader closes the
            // connection on either return path.
            using (SqlDataReader dr = dbconn.SelectReader(sql, parameters))
            {
                if (dr.Read())
                    return true;
                else
                    return false;
            }
        }
        public string Updatepsd(Teacher teacher,string newpsd)
        {
            DBConn dbconn = new DBConn();

            // teacher.Password is checked as the old password, and a mismatch returns the error
            // message before any update.
            if (!Login(teacher))
                return "老密码有误！";

            string sql = "update teacher set password=@password where teacherid=@teacherid";
            SqlParameter[] parameters = {
                DBConn.Param("@password", newpsd),
                DBConn.Param("@teacherid", teacher.Teacherid)
            };
            // The message depends on whether a row changed: the success text for at least one row,
            // the failure text otherwise.
            bool isSuccess = dbconn.Update(sql, parameters);
            if (isSuccess)
                return "修改密码成功！";
            else
                return "修改密码有误！";
        }
        public DataSet getcourse(string teacherid) 
        {
            // Returns only the course id and term columns, one row per course assigned to the
            // teacher.
            string sql = "select courseid ,term from course where teacherid=@teacherid";
            SqlParameter[] parameters = { DBConn.Param("@teacherid", teacherid) };
            DBConn dbconn = new DBConn();
            DataSet ds = dbconn.SelectDataset(sql, parameters);
            return ds;
        }

        public DataSet selectStuCourse(string teacherid,int courseid)
        {
            // Joins the course with its stucourse rows and the matching students. The teacherid
            // condition means a course owned by another teacher yields an empty table. Example:
            // course 5 taught by "t1" with two enrolled students returns two rows for ("t1", 5)
            // and none for ("t2", 5).
            string sql = "select student.stuid,student.stuname,student.studept,student.stuclass,course.coursename,stucourse.score,stucourse.testnum from course,stucourse,student where course.courseid=@courseid" +
                "  and course.teacherid= @teacherid and course.courseid=stucourse.courseid and student.stuid=stucourse.stuid;";
            SqlParameter[] parameters = {
                DBConn.Param("@courseid", courseid),
                DBConn.Param("@teacherid", teacherid)
            };
            DBConn dbconn = new DBConn();
            DataSet ds = dbconn.SelectDataset(sql, parameters);

            return ds;
        }
    }
}
