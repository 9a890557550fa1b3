/*
 * Reads and writes enrollment rows in the stucourse table and runs the queries that join it with
 * course, teacher and student data. Every method creates its own DBConn and binds values through
 * DBConn.Param, then returns either a changed-row flag or the query result. An enrollment is
 * addressed by the pair of student id and course id, not by Scid.
 */
using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace StudentSYS.ClassLibrary
{
    public class StuCourseDAO
    {
        public bool Add(StuCourse stucourse)
        {
            DBConn dbconn = new DBConn();

            // Scid is not part of the insert, so whatever value the object holds for it is ignored
            // here.
            string sql = "insert into stucourse(stuid,courseid,score,testnum)values(@stuid," +
                "@courseid,@score,@testnum)";
            SqlParameter[] parameters = {
                DBConn.Param("@stuid", stucourse.Stuid),
                DBConn.Param("@courseid", stucourse.Courseid),
                DBConn.Param("@score", stucourse.Score),
                DBConn.Param("@testnum", stucourse.Testnum)
            };
            bool isSuccess = dbconn.Update(sql, parameters);
            return isSuccess;
        }


        public bool Update(StuCourse newstucourse)
        {
            DBConn dbconn = new DBConn();

            // The row is found by student id and course id. Because the same @courseid appears in
            // both SET and WHERE, the row's course stays the same and only score and testnum
            // change. Example: Courseid 3, Stuid "s1" and Score 90 rewrite the score and testnum
            // of the (s1, 3) row.
            string sql = "update stucourse set  courseid=@courseid,score=@score" +
                ", testnum=@testnum" +
                "  where courseid=@courseid  and stuid=@stuid";
            SqlParameter[] parameters = {
                DBConn.Param("@courseid", newstucourse.Courseid),
                DBConn.Param("@score", newstucourse.Score),
                DBConn.Param("@testnum", newstucourse.Testnum),
                DBConn.Param("@stuid", newstucourse.Stuid)
            };

            bool isSuccess = dbconn.Update(sql, parameters);
            return isSuccess;
        }

        public bool Delete(string stuid,int courseid)
        {
            DBConn dbconn = new DBConn();
            // Both keys must match, so every row for that student in that course is removed. If no
            // row matches, the method returns false.
            string sql = "delete from stucourse where stuid=@stuid and courseid=@courseid";
            SqlParameter[] parameters = {
                DBConn.Param("@stuid", stuid),
                DBConn.Param("@courseid", courseid)
            };
            bool isSuccess = dbconn.Update(sql, parameters);
            return isSuccess;
        }

        public StuCourse SelectOne(string stuid,int courseid)
        {

            DBConn dbconn = new DBConn();
            string sql = "select scid, score,testnum from stucourse where stuid=@stuid and courseid=@courseid";
            SqlParameter[] parameters = {
                DBConn.Param("@stuid", stuid),
                DBConn.Param("@courseid", courseid)
            };
            SqlDataReader dr = dbconn.SelectReader(sql, parameters);

            StuCourse stucourse = new StuCourse();

            // Disposing the reader closes its connection as well.
            using (dr)
            {
                // Only the first matching row is used. With no match, Scid, Score and Testnum stay
                // at zero, and the given ids are still copied in below.
                if (dr.Read())
                {
                    stucourse.Scid = dr.GetInt32(0);
                    stucourse.Score = dr.GetInt32(1);
                    stucourse.Testnum = dr.GetInt32(2);
                }
            }
            stucourse.Courseid = courseid;
            stucourse.Stuid = stuid;
            return stucourse;
        }

        public DataSet Select()
        {
            DBConn dbconn = new DBConn();


            string sql = "select * from stucourse";
            DataSet ds = new DataSet();
            ds = dbconn.SelectDataset(sql);

            return ds;
        }

        public DataSet Select(string stuid)
        {
            DBConn dbconn = new DBConn();
            // Inner join through stucourse.courseid and course.teacherid, so an enrollment whose
            // course or teacher row is missing does not appear. Each row gives the course name,
            // teacher name, score and test number.
            string sql = "select course.coursename,teacher.teachername,stucourse.score,stucourse.testnum from course,teacher,stucourse  where stucourse.courseid=course.courseid and course.teacherid=teacher.teacherid and stucourse.stuid=@stuid";
            SqlParameter[] parameters = { DBConn.Param("@stuid", stuid) };
            DataSet ds = new DataSet();
            ds = dbconn.SelectDataset(sql, parameters);

            return ds;
        }

        public DataSet StuNoSelectCourse(string stuid)
        {
            DataSet ds = new DataSet();
            // Returns the full course rows the student has no stucourse row for. A student with no
            // enrollments gets every course.
            string sql = "select * from course where courseid not in (select courseid from stucourse where stuid =@stuid)";
            SqlParameter[] parameters = { DBConn.Param("@stuid", stuid) };

            DBConn dbconn = new DBConn();
            ds = dbconn.SelectDataset(sql, parameters);

            return ds;
        }

        public DataSet StuSelectCourse(string stuid)
        {
            DataSet ds = new DataSet();
            // The counterpart of StuNoSelectCourse: returns courses with at least one stucourse
            // row for the student. Because of the IN subquery, each course is listed once even if
            // the student is enrolled in it twice.
            string sql = "select * from course where courseid in (select courseid from stucourse where stuid =@stuid)";
            SqlParameter[] parameters = { DBConn.Param("@stuid", stuid) };

            DBConn dbconn = new DBConn();
            ds = dbconn.SelectDataset(sql, parameters);

            return ds;
        }
    }
}
