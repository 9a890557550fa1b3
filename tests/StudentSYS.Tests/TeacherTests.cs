/*
 * Exercises TeacherDAO on a fresh database. It covers create, update, delete and select
 * round-trips, then login, password change, and the teacher's views of own courses and enrolled
 * students.
 */
using System;
using System.Data;
using StudentSYS.ClassLibrary;
using Xunit;

namespace StudentSYS.Tests
{
    public class TeacherTests : FreshDatabase
    {
        private readonly TeacherDAO dao = new TeacherDAO();

        [Fact]
        public void AddUpdateDeleteAndSelectTeachers()
        {
            Assert.True(dao.Add(new Teacher("T1", "Zhang", "p1")));
            Assert.True(dao.Add(new Teacher("T2", "Liu", "p2")));
            Assert.True(dao.Update(new Teacher("T2", "Liu Yang", "p2")));
            Assert.True(dao.Delete("T1"));

            Assert.Equal("Liu Yang", dao.SelectOne("T2").Teachername);
            DataTable all = dao.Select().Tables[0];
            Assert.Single(all.Rows);
            Assert.Equal("T2", all.Rows[0]["teacherid"]);
        }

        [Fact]
        public void LoginPasswordCoursesAndStudents()
        {
            dao.Add(new Teacher("T1", "Zhang", "old"));
            new CourseDAO().Add(new Course(101, "Algebra", "T1", 4, "2024-1"));
            // Course 102 belongs to T2, who is never added as a teacher, so it shows that
            // getcourse filters by teacher id.
            new CourseDAO().Add(new Course(102, "Mechanics", "T2", 3, "2024-1"));
            new StudentDAO().Add(new Student("S1", "Li", "C1", "Maths", "M", "p"));
            new StuCourseDAO().Add(new StuCourse(0, "S1", 101, 88, 1));

            Assert.True(dao.Login(new Teacher { Teacherid = "T1", Password = "old" }));
            Assert.False(dao.Login(new Teacher { Teacherid = "T1", Password = "bad" }));
            // The wrong-password call must come first: it expects the failure message, and the
            // success call after it still needs the old password in place.
            Assert.Equal("老密码有误！", dao.Updatepsd(new Teacher { Teacherid = "T1", Password = "bad" }, "new"));
            Assert.Equal("修改密码成功！", dao.Updatepsd(new Teacher { Teacherid = "T1", Password = "old" }, "new"));
            Assert.Equal("new", dao.SelectOne("T1").Password);

            DataTable courses = dao.getcourse("T1").Tables[0];
            Assert.Single(courses.Rows);
            Assert.Equal(101, Convert.ToInt32(courses.Rows[0]["courseid"]));
            // selectStuCourse takes a teacher id and a course id and is expected to join the
            // student name with the enrolment score, here S1 with 88.
            DataTable students = dao.selectStuCourse("T1", 101).Tables[0];
            Assert.Single(students.Rows);
            Assert.Equal("Li", students.Rows[0]["stuname"]);
            Assert.Equal(88, Convert.ToInt32(students.Rows[0]["score"]));
        }
    }
}
