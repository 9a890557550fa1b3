/*
 * Maps Student objects to the student table and handles password checks. Each method creates its
 * own DBConn and binds values with DBConn.Param, so calls share no state. Login guards Updatepsd:
 * the old password is checked by querying for a row that matches both id and password before the
 * new one is written. SelectOne and SelectOneds run the same query, returning a Student and a
 * DataSet respectively.
 */
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;


namespace StudentSYS.ClassLibrary
{
    public class StudentDAO
    {
        public bool Add(Student student)
        {
            DBConn dbconn = new DBConn();

            // Every column, including stuid and password, comes from the object, and null members
            // are stored as empty strings.
            string sql = "insert into student(stuid,stuname,stuclass,studept,sex,password)values(@stuid,@stuname,@stuclass," +
                "@studept,@sex,@password)";
            SqlParameter[] parameters = {
                DBConn.Param("@stuid", student.Stuid),
                DBConn.Param("@stuname", student.Stuname),
                DBConn.Param("@stuclass", student.Stuclass),
                DBConn.Param("@studept", student.Studept),
                DBConn.Param("@sex", student.Sex),
                DBConn.Param("@password", student.Password)
            };
            bool isSuccess = dbconn.Update(sql, parameters);
            return isSuccess;
        }
        /// <summary>
        /// 修改一个用户
        /// </summary>
        /// <param name="newstudent"></param>
        public bool Update(Student newstudent)
        {
            DBConn dbconn = new DBConn();

            // Every other column is overwritten from newstudent, so a field left null becomes an
            // empty string. stuid only selects the row, and an id that matches nothing returns
            // false.
            string sql = "update student set  stuname=@stuname,stuclass=@stuclass" +
                ",studept=@studept,sex=@sex,password=@password" +
                " where stuid=@stuid";
            SqlParameter[] parameters = {
                DBConn.Param("@stuname", newstudent.Stuname),
                DBConn.Param("@stuclass", newstudent.Stuclass),
                DBConn.Param("@studept", newstudent.Studept),
                DBConn.Param("@sex", newstudent.Sex),
                DBConn.Param("@password", newstudent.Password),
                DBConn.Param("@stuid", newstudent.Stuid)
            };

            bool isSuccess = dbconn.Update(sql, parameters);
            return isSuccess;
        }
        /// <summary>
        /// 用于删除用户
        /// </summary>
        /// <param name="stuid"></param>
        public bool Delete(string stuid)
        {
            DBConn dbconn = new DBConn();
            // This statement deletes only the student row. stucourse rows for the same id are not
            // touched by it.
            string sql = "delete from student where stuid=@stuid";
            SqlParameter[] parameters = { DBConn.Param("@stuid", stuid) };
            bool isSuccess = dbconn.Update(sql, parameters);
            return isSuccess;
        }
        /// <summary>
        /// 用于查询单个用户
        /// </summary>
        /// <param name="stuid">stuid为参数</param>
        /// <returns>返回一个用户对象student</returns>
        public Student SelectOne(string stuid)
        {

            DBConn dbconn = new DBConn();
            string sql = "select stuname,stuclass,studept,sex,password from student where stuid=@stuid";
            SqlParameter[] parameters = { DBConn.Param("@stuid", stuid) };
            Student student = new Student();

            using (SqlDataReader dr = dbconn.SelectReader(sql, parameters))
            {
                // With no matching row, the returned Student holds only the requested id, and its
                // other strings stay null.
                if (dr.Read())
                {
                    student.Stuname = dr.GetString(0);
                    student.Stuclass = dr.GetString(1);
                    student.Studept = dr.GetString(2);
                    student.Sex = dr.GetString(3);
                    student.Password = dr.GetString(4);
                }
            }
            student.Stuid = stuid;

            return student;
        }
        /// <summary>
        /// 用于显示所有的用户信息
        /// </summary>
        /// <returns>返回一个表数据集</returns>
        public DataSet Select()
        {
            DBConn dbconn = new DBConn();


            string sql = "select * from student";
            DataSet ds = new DataSet();
            ds = dbconn.SelectDataset(sql);

            return ds;
        }

        public bool Login(Student student)
        {
            string sql = "select * from student where stuid=@stuid and password=@password";
            SqlParameter[] parameters = {
                DBConn.Param("@stuid", student.Stuid),
                DBConn.Param("@password", student.Password)
            };
            DBConn dbconn = new DBConn();

            // The query matches id and password together, so any returned row means the pair is
            // valid. The using block disposes the reader, and through CloseConnection its
            // connection, even though both returns happen inside it.
            using (SqlDataReader dr = dbconn.SelectReader(sql, parameters))
            {
                if (dr.Read())
                    return true;
                else
                    return false;
            }
        }

        public string Updatepsd(Student student, string newpsd)
        {
            DBConn dbconn = new DBConn();
            // student.Password is treated as the old password and checked first. On a mismatch the
            // method returns the wrong-old-password message without writing anything.
            if (!Login(student))
                return "老密码有误！";

            string sql = "update student set password=@password where stuid=@stuid";
            SqlParameter[] parameters = {
                DBConn.Param("@password", newpsd),
                DBConn.Param("@stuid", student.Stuid)
            };
            // Returns one of three fixed message strings rather than a flag: old password wrong,
            // change succeeded, or change failed because no row was updated.
            bool isSuccess = dbconn.Update(sql, parameters);
            if (isSuccess)
                return "修改密码成功！";
            else
                return "修改密码有误！";
        }

        public DataSet SelectOneds(string stuid)
        {
            DBConn dbconn = new DBConn();
            // Uses the same columns as SelectOne, but the result stays in a DataSet table. An id
            // that matches nothing gives an empty table.
            string sql = "select stuname,stuclass,studept,sex,password from student where stuid=@stuid";
            SqlParameter[] parameters = { DBConn.Param("@stuid", stuid) };
            DataSet ds = dbconn.SelectDataset(sql, parameters);

            return ds;
        }
    }
}
