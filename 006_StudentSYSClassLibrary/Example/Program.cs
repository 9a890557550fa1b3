/*
 * Drives every DAO through a fixed script: students and teachers are added before the courses that
 * name teacher ids and the enrolments that name student and course ids. Each step prints the DAO's
 * return value beside a label, and query results go through Print. Later steps read the rows
 * earlier steps leave, so reordering the calls changes what is printed.
 */
using System;
using System.Data;
using System.IO;
using StudentSYS.ClassLibrary;

namespace StudentSYS.Example
{
    // The library's example: makes the database afresh from student.sql through DBConn,
    // then runs each job on a few records and prints what the DAOs return.
    public class Program
    {
        public static void Main()
        {
            DBConn dbconn = new DBConn();
            // Drops the four tables before student.sql runs, so each run starts from empty tables
            // and the adds below never meet rows left by an earlier run.
            dbconn.Update("drop table if exists stucourse; drop table if exists course; drop table if exists teacher; drop table if exists student");
            // student.sql is read from the output folder, so it must be copied next to the
            // executable; the whole script goes to Update as one string, as the
            // semicolon-separated drops above do.
            dbconn.Update(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "student.sql")));

            StudentDAO studentDAO = new StudentDAO();
            TeacherDAO teacherDAO = new TeacherDAO();
            CourseDAO courseDAO = new CourseDAO();
            StuCourseDAO stuCourseDAO = new StuCourseDAO();

            Console.WriteLine("Students");
            Console.WriteLine("Add S001: " + studentDAO.Add(new Student("S001", "Li Lei", "Class 1", "Maths", "M", "111")));
            Console.WriteLine("Add S002: " + studentDAO.Add(new Student("S002", "Han Meimei", "Class 1", "Physics", "F", "222")));
            Console.WriteLine("Add S003: " + studentDAO.Add(new Student("S003", "Wang Fang", "Class 2", "Maths", "F", "333")));
            Console.WriteLine("Update S002: " + studentDAO.Update(new Student("S002", "Han Meimei", "Class 2", "Chemistry", "F", "222")));
            Console.WriteLine("Delete S003: " + studentDAO.Delete("S003"));
            Student student = studentDAO.SelectOne("S002");
            Console.WriteLine("SelectOne S002: " + student.Stuid + " " + student.Stuname + " " + student.Stuclass + " " + student.Studept + " " + student.Sex);
            Print("Select", studentDAO.Select());
            Print("SelectOneds S001", studentDAO.SelectOneds("S001"));

            Console.WriteLine("Student login and password");
            Console.WriteLine("Login S001/111: " + studentDAO.Login(new Student { Stuid = "S001", Password = "111" }));
            Console.WriteLine("Login S001/999: " + studentDAO.Login(new Student { Stuid = "S001", Password = "999" }));
            // Both calls pass the old password 111: once the first has changed it to abc, the
            // second offers a current password that no longer matches, and the login with abc then
            // tests the new one.
            Console.WriteLine("Updatepsd S001 111->abc: " + studentDAO.Updatepsd(new Student { Stuid = "S001", Password = "111" }, "abc"));
            Console.WriteLine("Updatepsd S001 111->xyz: " + studentDAO.Updatepsd(new Student { Stuid = "S001", Password = "111" }, "xyz"));
            Console.WriteLine("Login S001/abc: " + studentDAO.Login(new Student { Stuid = "S001", Password = "abc" }));

            Console.WriteLine("Teachers");
            Console.WriteLine("Add T01: " + teacherDAO.Add(new Teacher("T01", "Zhang Wei", "t1")));
            Console.WriteLine("Add T02: " + teacherDAO.Add(new Teacher("T02", "Liu Yang", "t2")));
            Console.WriteLine("Add T03: " + teacherDAO.Add(new Teacher("T03", "Chen Jie", "t3")));
            Console.WriteLine("Update T02: " + teacherDAO.Update(new Teacher("T02", "Liu Yang (Dr)", "t2")));
            Console.WriteLine("Delete T03: " + teacherDAO.Delete("T03"));
            Teacher teacher = teacherDAO.SelectOne("T02");
            Console.WriteLine("SelectOne T02: " + teacher.Teacherid + " " + teacher.Teachername);
            Print("Select", teacherDAO.Select());

            Console.WriteLine("Courses");
            Console.WriteLine("Add 101: " + courseDAO.Add(new Course(101, "Algebra", "T01", 4, "2024-1")));
            Console.WriteLine("Add 102: " + courseDAO.Add(new Course(102, "Mechanics", "T02", 3, "2024-1")));
            Console.WriteLine("Add 103: " + courseDAO.Add(new Course(103, "Geometry", "T01", 2, "2024-2")));
            Console.WriteLine("Add 104: " + courseDAO.Add(new Course(104, "Drawing", "T02", 1, "2024-2")));
            Console.WriteLine("Update 103: " + courseDAO.Update(new Course(103, "Geometry", "T01", 3, "2024-2")));
            // Delete takes the course id as a string, while Add, Update and SelectOne take it as
            // an int; course 104 is added only to be removed here.
            Console.WriteLine("Delete 104: " + courseDAO.Delete("104"));
            Course course = courseDAO.SelectOne(103);
            Console.WriteLine("SelectOne 103: " + course.Courseid + " " + course.Coursename + " " + course.Teacherid + " " + course.Coursecredit + " " + course.Term);
            Print("Select", courseDAO.Select());

            Console.WriteLine("Enrolment and scores");
            // Every StuCourse here passes 0 as its first value, the one SelectOne later prints as
            // scid; S001 starts on 101 with score 0 until the Update below sets 88 and testnum 2.
            Console.WriteLine("Add S001 101: " + stuCourseDAO.Add(new StuCourse(0, "S001", 101, 0, 1)));
            Console.WriteLine("Add S001 102: " + stuCourseDAO.Add(new StuCourse(0, "S001", 102, 75, 1)));
            Console.WriteLine("Add S002 101: " + stuCourseDAO.Add(new StuCourse(0, "S002", 101, 92, 1)));
            Console.WriteLine("Add S002 103: " + stuCourseDAO.Add(new StuCourse(0, "S002", 103, 60, 1)));
            Console.WriteLine("Update S001 101: " + stuCourseDAO.Update(new StuCourse(0, "S001", 101, 88, 2)));
            Console.WriteLine("Delete S002 103: " + stuCourseDAO.Delete("S002", 103));
            StuCourse stuCourse = stuCourseDAO.SelectOne("S001", 101);
            Console.WriteLine("SelectOne S001 101: scid " + stuCourse.Scid + ", score " + stuCourse.Score + ", testnum " + stuCourse.Testnum);
            Print("Select", stuCourseDAO.Select());
            Print("Select S001", stuCourseDAO.Select("S001"));
            Print("StuSelectCourse S002", stuCourseDAO.StuSelectCourse("S002"));
            // By now S002 is enrolled only in 101, since its 103 row was deleted above, while
            // courses 101, 102 and 103 remain.
            Print("StuNoSelectCourse S002", stuCourseDAO.StuNoSelectCourse("S002"));

            Console.WriteLine("Teacher login, password, courses, students");
            Console.WriteLine("Login T01/t1: " + teacherDAO.Login(new Teacher { Teacherid = "T01", Password = "t1" }));
            Console.WriteLine("Login T01/no: " + teacherDAO.Login(new Teacher { Teacherid = "T01", Password = "no" }));
            Console.WriteLine("Updatepsd T01 t1->n1: " + teacherDAO.Updatepsd(new Teacher { Teacherid = "T01", Password = "t1" }, "n1"));
            Console.WriteLine("Updatepsd T01 t1->n2: " + teacherDAO.Updatepsd(new Teacher { Teacherid = "T01", Password = "t1" }, "n2"));
            // T01 teaches 101 and 103, and at this point 101's enrolments are S001 and S002.
            Print("getcourse T01", teacherDAO.getcourse("T01"));
            Print("selectStuCourse T01 101", teacherDAO.selectStuCourse("T01", 101));
        }

        /// <summary>
        /// Prints only the DataSet's first table, so a DataSet with no tables throws here and an
        /// empty table prints the title alone.
        /// </summary>
        private static void Print(string title, DataSet ds)
        {
            Console.WriteLine(title + ":");
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                // ItemArray holds the row's columns in order, so a student row prints as "    S001
                // | ..." and a DBNull column prints as an empty field.
                Console.WriteLine("    " + string.Join(" | ", row.ItemArray));
            }
        }
    }
}
