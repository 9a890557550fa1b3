/*
 * Checks StuCourseDAO enrolment rows on a fresh database. It first seeds one teacher and two
 * courses so the joined queries have course and teacher names to return. No student rows are ever
 * added here; the S1 and S2 ids exist only in enrolments.
 */
using System;
using System.Data;
using System.Linq;
using StudentSYS.ClassLibrary;
using Xunit;

namespace StudentSYS.Tests
{
    public class StuCourseTests : FreshDatabase
    {
        [Fact]
        public void EnrolmentAndScores()
        {
            new TeacherDAO().Add(new Teacher("T1", "Zhang", "p"));
            new CourseDAO().Add(new Course(101, "Algebra", "T1", 4, "2024-1"));
            new CourseDAO().Add(new Course(102, "Mechanics", "T1", 3, "2024-1"));
            StuCourseDAO dao = new StuCourseDAO();

            Assert.True(dao.Add(new StuCourse(0, "S1", 101, 0, 1)));
            Assert.True(dao.Add(new StuCourse(0, "S1", 102, 70, 1)));
            Assert.True(dao.Add(new StuCourse(0, "S2", 101, 90, 1)));
            // Passes scid 0 like the adds. The checks below expect S1/101 to end with score 85 and
            // testnum 2 while still carrying scid 1.
            Assert.True(dao.Update(new StuCourse(0, "S1", 101, 85, 2)));
            Assert.True(dao.Delete("S1", 102));

            StuCourse stuCourse = dao.SelectOne("S1", 101);
            Assert.Equal(1, stuCourse.Scid);
            Assert.Equal(85, stuCourse.Score);
            Assert.Equal(2, stuCourse.Testnum);
            Assert.Equal(2, dao.Select().Tables[0].Rows.Count);
            DataRow mine = Assert.Single(dao.Select("S1").Tables[0].Rows.Cast<DataRow>());
            Assert.Equal("Algebra", mine["coursename"]);
            Assert.Equal("Zhang", mine["teachername"]);
            Assert.Equal(85, Convert.ToInt32(mine["score"]));
            // After 102 is deleted, S1 holds only 101. So the taken list starts with 101, and the
            // not-taken list is exactly 102.
            Assert.Equal(101, Convert.ToInt32(dao.StuSelectCourse("S1").Tables[0].Rows[0]["courseid"]));
            DataRow notTaken = Assert.Single(dao.StuNoSelectCourse("S1").Tables[0].Rows.Cast<DataRow>());
            Assert.Equal(102, Convert.ToInt32(notTaken["courseid"]));
        }
    }
}
