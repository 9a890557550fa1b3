/*
 * Exercises StudentDAO against a fresh database per test. It covers create, update, delete and
 * select round-trips, login and password change, and two edge cases: a lookup of an unknown id and
 * a duplicate insert.
 */
using System.Data;
using System.Data.Common;
using StudentSYS.ClassLibrary;
using Xunit;

namespace StudentSYS.Tests
{
    public class StudentTests : FreshDatabase
    {
        private readonly StudentDAO dao = new StudentDAO();

        [Fact]
        public void AddUpdateDeleteAndSelectStudents()
        {
            Assert.True(dao.Add(new Student("S1", "Li", "C1", "Maths", "M", "p1")));
            Assert.True(dao.Add(new Student("S2", "Han", "C1", "Physics", "F", "p2")));
            Assert.True(dao.Update(new Student("S2", "Han", "C2", "Chemistry", "F", "p2")));
            Assert.True(dao.Delete("S1"));

            Student student = dao.SelectOne("S2");
            Assert.Equal("C2", student.Stuclass);
            Assert.Equal("Chemistry", student.Studept);
            DataTable all = dao.Select().Tables[0];
            Assert.Single(all.Rows);
            Assert.Equal("S2", all.Rows[0]["stuid"]);
            // SelectOneds returns a DataSet rather than a Student; its first row must show the
            // updated department.
            Assert.Equal("Chemistry", dao.SelectOneds("S2").Tables[0].Rows[0]["studept"]);
        }

        [Fact]
        public void LoginAndPasswordChange()
        {
            dao.Add(new Student("S1", "Li", "C1", "Maths", "M", "old"));

            Assert.True(dao.Login(new Student { Stuid = "S1", Password = "old" }));
            Assert.False(dao.Login(new Student { Stuid = "S1", Password = "bad" }));
            // Updatepsd checks the old password carried by the passed Student and returns a
            // message string. This one is the success text, after which the stored password must
            // be the new one.
            Assert.Equal("修改密码成功！", dao.Updatepsd(new Student { Stuid = "S1", Password = "old" }, "new"));
            Assert.Equal("new", dao.SelectOne("S1").Password);
        }

        [Fact]
        public void Updatepsd_WithWrongOldPassword_SaysSoAndKeepsPassword()
        {
            dao.Add(new Student("S1", "Li", "C1", "Maths", "M", "old"));

            Assert.Equal("老密码有误！", dao.Updatepsd(new Student { Stuid = "S1", Password = "bad" }, "new"));
            Assert.Equal("old", dao.SelectOne("S1").Password);
        }

        [Fact]
        public void SelectOne_OfMissingId_GivesOnlyTheId()
        {
            // An unknown id does not give null: the returned Student carries the requested id and
            // leaves the other fields unset.
            Student student = dao.SelectOne("none");

            Assert.Equal("none", student.Stuid);
            Assert.Null(student.Stuname);
        }

        [Fact]
        public void Add_WithExistingId_Fails()
        {
            dao.Add(new Student("S1", "Li", "C1", "Maths", "M", "p1"));

            // A second add with the same stuid must throw a database exception and leave the first
            // row's name untouched.
            Assert.ThrowsAny<DbException>(() => dao.Add(new Student("S1", "Wang", "C2", "Art", "F", "p2")));
            Assert.Equal("Li", dao.SelectOne("S1").Stuname);
        }
    }
}
