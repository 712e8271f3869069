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
        public static string DBFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DBPath"] ?? "App_Data/smartlogon.db");

        /// <summary>
        /// 数据库不存在时按 schema.sql 建库
        /// </summary>
        public static void CreateDB(string schemaFile)
        {
            if (File.Exists(DBFile))
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(DBFile)));
            Execute(File.ReadAllText(schemaFile));
        }

        static SqliteCommand Command(SqliteConnection conn, string sql, object[] args)
        {
            SqliteCommand cmd = new SqliteCommand(sql, conn);
            for (int i = 0; i < args.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            }
            return cmd;
        }

        static SqliteConnection Open()
        {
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
                return Command(conn, sql, args).ExecuteNonQuery();
            }
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (SqliteConnection conn = Open())
            {
                object o = Command(conn, sql, args).ExecuteScalar();
                return o == DBNull.Value ? null : o;
            }
        }

        /// <summary>
        /// 分页查询：count 为全部行数，limit 为 0 时不分页
        /// </summary>
        public static DataTable Page(string sql, out int count, int limit, int offset, params object[] args)
        {
            count = Convert.ToInt32(Scalar("select count(*) from (" + sql + ")", args));
            object[] all = new object[args.Length + 2];
            args.CopyTo(all, 0);
            all[args.Length] = limit > 0 ? limit : -1;
            all[args.Length + 1] = offset > 0 ? offset : 0;
            return Query(sql + " limit @p" + args.Length + " offset @p" + (args.Length + 1), all);
        }
    }
}
