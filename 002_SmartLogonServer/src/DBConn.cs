/*
 * 数据层：网站的全部数据放在一个 SQLite 文件里（Web.config 的 DBPath），经 Mono.Data.Sqlite 读写。
 * 文件不存在时按网站目录下的 schema.sql 新建。SQL 中的值一律作为参数 @p0, @p1 ... 传入。
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace DBSvr
{
    public static partial class DBConn
    {
        /// <summary>
        /// The SMARTLOGON_DB environment variable takes precedence over the DBPath setting. If that
        /// value is an absolute path, Path.Combine returns it unchanged. If neither is set,
        /// Path.Combine receives null and throws while the class is being initialized.
        /// </summary>
        public static string DBFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Environment.GetEnvironmentVariable("SMARTLOGON_DB") ?? ConfigurationManager.AppSettings["DBPath"]);

        /// <summary>
        /// 数据库不存在时按 schema.sql 建库
        /// </summary>
        public static void CreateDB(string schemaFile)
        {
            // Any existing file, even an empty one, is kept as it is and the schema is not
            // applied.
            if (File.Exists(DBFile))
            {
                return;
            }
            // Creates the database folder first; this does nothing if the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(DBFile)));
            // Opening the connection inside Execute creates the SQLite file, and the schema script
            // then runs on it.
            Execute(File.ReadAllText(schemaFile));
        }

        static SqliteCommand Command(SqliteConnection conn, string sql, object[] args)
        {
            SqliteCommand cmd = new SqliteCommand(sql, conn);
            for (int i = 0; i < args.Length; i++)
            {
                // Arguments are bound by position as @p0, @p1 and so on. A null argument becomes
                // DBNull, which SQL sees as NULL.
                cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            }
            return cmd;
        }

        static SqliteConnection Open()
        {
            // Each helper opens its own connection and disposes of it, so separate calls share no
            // transaction.
            SqliteConnection conn = new SqliteConnection("Data Source=" + DBFile + ";Version=3;");
            conn.Open();
            return conn;
        }

        public static DataTable Query(string sql, params object[] args)
        {
            DataTable table = new DataTable();
            using (SqliteConnection conn = Open())
            using (SqliteDataAdapter adapter = new SqliteDataAdapter(Command(conn, sql, args)))
            {
                adapter.Fill(table);
            }
            return table;
        }

        public static int Execute(string sql, params object[] args)
        {
            using (SqliteConnection conn = Open())
            {
                // Returns the number of rows changed, which Done and News_AddComputers rely on.
                return Command(conn, sql, args).ExecuteNonQuery();
            }
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (SqliteConnection conn = Open())
            {
                object o = Command(conn, sql, args).ExecuteScalar();
                // Both a missing row (null) and a NULL value (DBNull) come back as null, so
                // callers can use ?? and null checks.
                return o == DBNull.Value ? null : o;
            }
        }

        /// <summary>
        /// 分页查询：count 为全部行数，limit 为 0 时不分页
        /// </summary>
        public static DataTable Page(string sql, out int count, int limit, int offset, params object[] args)
        {
            // The total is taken by wrapping the whole statement as a subquery with the same
            // arguments, before any limit is applied.
            count = Convert.ToInt32(Scalar("select count(*) from (" + sql + ")", args));
            object[] all = new object[args.Length + 2];
            args.CopyTo(all, 0);
            // SQLite reads a limit of -1 as "no limit", and a negative offset is raised to 0. The
            // new parameters are numbered after the caller's. With two arguments, limit 20 and
            // offset 40, the SQL ends "limit @p2 offset @p3" and returns rows 41–60.
            all[args.Length] = limit > 0 ? limit : -1;
            all[args.Length + 1] = offset > 0 ? offset : 0;
            return Query(sql + " limit @p" + args.Length + " offset @p" + (args.Length + 1), all);
        }
        static bool Done(string sql, params object[] args)
        {
            try
            {
                // True only if at least one row was affected. SQLite errors such as constraint
                // violations give false; other exceptions still propagate.
                return Execute(sql, args) > 0;
            }
            catch (SqliteException)
            {
                return false;
            }
        }

        /// <summary>
        /// 管理员登录，成功时给出所属组
        /// </summary>
        public static bool Admin_Login(string user, string pwd, out string groupname)
        {
            // A match whose GroupName is NULL also gives null, so that login fails.
            groupname = (string)Scalar("select GroupName from Admin where UserName=@p0 and UserPwd=@p1", user, pwd);
            return groupname != null;
        }

        /// <summary>
        /// 持卡人以卡号登录，成功时给出持卡人姓名和所属组
        /// </summary>
        public static bool Card_Login(string cardno, string pwd, out string holdername, out string groupname)
        {
            DataTable dt = Query("select CardHolderName, GroupName from Card where CardNo=@p0 and CardPwd=@p1", cardno, pwd);
            // With no match, both outputs are null, not "", unlike the other lookups.
            holdername = dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["CardHolderName"]) : null;
            groupname = dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["GroupName"]) : null;
            return dt.Rows.Count > 0;
        }

        public static DataTable Admin_GetAll()
        {
            return Query("select UserName, GroupName from Admin order by UserName");
        }

        public static bool adminAddnew(string user, string pwd)
        {
            return Done("insert into Admin (UserName, UserPwd) values (@p0, @p1)", user, pwd);
        }

        public static bool adminChangePwd(string user, string pwd)
        {
            return Done("update Admin set UserPwd=@p1 where UserName=@p0", user, pwd);
        }

        public static bool adminDel(string user)
        {
            return Done("delete from Admin where UserName=@p0", user);
        }

        public static DataTable AdminGroup_GetTopRecord(out int count, int limit, int offset)
        {
            return Page("select distinct GroupName from Admin order by GroupName", out count, limit, offset);
        }

        /// <summary>
        /// 管理员或持卡人（卡号）改自己的密码，旧密码须相符
        /// </summary>
        public static bool UserChangePwd(string user, string oldpwd, string newpwd)
        {
            // The Admin table is tried first. If no admin row matches, the same value is tried as
            // a card number with the card password. True if either update changed a row.
            return Done("update Admin set UserPwd=@p2 where UserName=@p0 and UserPwd=@p1", user, oldpwd, newpwd)
                || Done("update Card set CardPwd=@p2 where CardNo=@p0 and CardPwd=@p1", user, oldpwd, newpwd);
        }

        public static DataTable Card_GetTopRecord(string username, string groupname, string cardno, string holdername, string phone, string cardgroup, out int count, int limit, int offset)
        {
            return Page("select c.CardNo, c.CardHolderName, c.CardHolderPhone, c.CardHolderID, c.CardHolderAddr, c.CardGroupID, g.CardGroupName, c.OtherName, c.CreateTime"
                + " from Card c left join CardGroup g on g.ID=c.CardGroupID where c.CardNo like @p0 and ifnull(c.CardHolderName,'') like @p1 and ifnull(c.CardHolderPhone,'') like @p2"
                + " and (@p3='' or c.CardGroupID=@p3 or g.CardGroupName like @p4) order by c.CardNo",
                out count, limit, offset, "%" + cardno + "%", "%" + holdername + "%", "%" + phone + "%", cardgroup ?? "", "%" + cardgroup + "%");
        }

        public static bool Card_AddNew(string cardno, string holder, string phone, string idcard, string addr, string groupname, string username, string cardgroup, string othername, string otherpwd)
        {
            // CardPwd starts out equal to the card number, because @p0 is bound twice.
            return Done("insert into Card (CardNo, CardHolderName, CardHolderPhone, CardHolderID, CardHolderAddr, GroupName, UserName, CardGroupID, OtherName, OtherPwd, CardPwd, CreateTime)"
                + " values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p0, datetime('now','localtime'))",
                cardno, holder, phone, idcard, addr, groupname, username, ToInt(cardgroup), othername, otherpwd);
        }

        public static bool Card_AddEdit(string cardno, string holder, string phone, string idcard, string addr, string username, string cardgroup, string othername, string otherpwd)
        {
            return Done("update Card set CardHolderName=@p1, CardHolderPhone=@p2, CardHolderID=@p3, CardHolderAddr=@p4, UserName=@p5, CardGroupID=@p6, OtherName=@p7, OtherPwd=@p8 where CardNo=@p0",
                cardno, holder, phone, idcard, addr, username, ToInt(cardgroup), othername, otherpwd);
        }

        public static bool Card_Delete(string cardno)
        {
            // ComputerCard rows are not touched here; ComputerCard_WaitForDel(cardno) marks them
            // for removal.
            return Done("delete from Card where CardNo=@p0", cardno);
        }

        public static DataTable CardGroup_GetTopRecord(string username, string groupname, out int count, int limit, int offset)
        {
            // CardCount is a subquery evaluated for each group, so groups with no cards show 0.
            return Page("select g.ID, g.CardGroupName, g.GroupMemo, g.GroupOrder, (select count(*) from Card c where c.CardGroupID=g.ID) as CardCount from CardGroup g order by g.GroupOrder, g.ID",
                out count, limit, offset);
        }

        public static bool CardGroup_AddNew(string name, string memo, int order, string groupname, string username)
        {
            return Done("insert into CardGroup (CardGroupName, GroupMemo, GroupOrder, GroupName, UserName) values (@p0, @p1, @p2, @p3, @p4)", name, memo, order, groupname, username);
        }

        public static bool CardGroup_Edit(int id, string name, string memo, int order, string groupname, string username)
        {
            return Done("update CardGroup set CardGroupName=@p1, GroupMemo=@p2, GroupOrder=@p3, GroupName=@p4, UserName=@p5 where ID=@p0", id, name, memo, order, groupname, username);
        }

        public static bool CardGroup_Delete(int id)
        {
            return Done("delete from CardGroup where ID=@p0", id);
        }

        /// <summary>
        /// 按组名取卡组号，没有时新建
        /// </summary>
        public static int GetCardGroupIDCreate(string name, string memo, int order, string groupname, string username)
        {
            if (string.IsNullOrEmpty(name))
            {
                // An empty or null name returns 0 without touching the table.
                return 0;
            }
            // The insert's result is ignored, and the ID is then read back by name. If no row with
            // that name exists, Scalar gives null and Convert.ToInt32 returns 0.
            CardGroup_AddNew(name, memo, order, groupname, username);
            return Convert.ToInt32(Scalar("select ID from CardGroup where CardGroupName=@p0", name));
        }

        static int ToInt(string s)
        {
            int i = 0;
            // TryParse sets the value to 0 on failure, so null, "", "abc" and overflowing strings
            // all give 0.
            int.TryParse(s, out i);
            return i;
        }
    }
}
