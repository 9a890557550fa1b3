/*
 * Runs one end-to-end pass of CourseDAO against a fresh database: two adds, an update and a
 * delete, then reads that check only the updated course remains.
 */
using System;
using System.Data;
using StudentSYS.ClassLibrary;
using Xunit;

namespace StudentSYS.Tests
{
    public class CourseTests : FreshDatabase
    {
        [Fact]
        public void AddUpdateDeleteAndSelectCourses()
        {
            CourseDAO dao = new CourseDAO();

            Assert.True(dao.Add(new Course(101, "Algebra", "T1", 4, "2024-1")));
            Assert.True(dao.Add(new Course(102, "Mechanics", "T2", 3, "2024-1")));
            Assert.True(dao.Update(new Course(102, "Mechanics", "T1", 2, "2024-2")));
            // Delete takes the course id as a string, while SelectOne takes an int; deleting 101
            // leaves 102 as the single row expected below.
            Assert.True(dao.Delete("101"));

            Course course = dao.SelectOne(102);
            Assert.Equal("T1", course.Teacherid);
            Assert.Equal(2, course.Coursecredit);
            Assert.Equal("2024-2", course.Term);
            DataTable all = dao.Select().Tables[0];
            Assert.Single(all.Rows);
            Assert.Equal(102, Convert.ToInt32(all.Rows[0]["courseid"]));
        }
    }
}
