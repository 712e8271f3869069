// Stands in for System.Data.OleDb with the Jet OLEDB provider (Microsoft.Jet.OLEDB.4.0, "Excel 8.0"), a Windows
// component that Mono lacks: only what Excel.Import calls. It reads the .xls named by "Data Source" through
// ExcelDataReader. With HDR=Yes (the provider's default) the sheet's first row gives the column names; with HDR=No
// (or False) the columns are F1, F2, ... and the first row is data.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ExcelDataReader;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        readonly string path;
        internal IExcelDataReader Reader;
        internal readonly bool Header;

        public OleDbConnection(string connectionString)
        {
            path = connectionString.Split(';').Select(p => p.Split('=')).First(p => p[0].Trim() == "Data Source")[1].Trim();
            Header = !Regex.IsMatch(connectionString, @"HDR\s*=\s*(No|False)", RegexOptions.IgnoreCase);
        }

        public void Open()
        {
            Stream file = File.OpenRead(path);
            try { Reader = ExcelReaderFactory.CreateBinaryReader(file); }
            catch { file.Dispose(); throw; }
        }

        public void Close()
        {
            if (Reader != null) { Reader.Dispose(); Reader = null; }
        }
    }

    public class OleDbDataAdapter
    {
        readonly string sheet;
        readonly OleDbConnection connection;

        // selectCommandText: "select * from [Sheet1$]"
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            sheet = selectCommandText.Split('[', '$')[1];
            connection = selectConnection;
        }

        public int Fill(DataSet dataSet, string srcTable)
        {
            if (connection.Reader == null) { connection.Open(); }
            IExcelDataReader r = connection.Reader;
            while (r.Name != sheet)
            {
                if (!r.NextResult()) { throw new InvalidOperationException("no sheet " + sheet); }
            }
            DataTable table = dataSet.Tables.Add(srcTable);
            if (!connection.Header)
            {
                for (int i = 0; i < r.FieldCount; i++) { table.Columns.Add("F" + (i + 1)); }
            }
            else if (r.Read())
            {
                for (int i = 0; i < r.FieldCount; i++) { table.Columns.Add(Convert.ToString(r.GetValue(i))); }
            }
            while (r.Read())
            {
                DataRow row = table.Rows.Add();
                for (int i = 0; i < r.FieldCount; i++) { row[i] = r.GetValue(i); }
            }
            return table.Rows.Count;
        }
    }
}
