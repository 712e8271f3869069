/*
 * Reads the first worksheet of an Excel workbook through the Jet OLE DB provider and passes each
 * row's eight trimmed cell values to the caller's callback. Rows whose card-number column is blank
 * are skipped. A failure while opening the connection or reading is reported as text through the
 * error callback, and the import then stops. Rows delivered before the failure stay delivered, so
 * the callback can run for part of a sheet and the error callback still fires once.
 */
using System;
using System.Linq;
using System.Data;


namespace SmartLogonServer
{
    /// <summary>
    /// Excel导入帮助类
    /// </summary>
    public class Excel
    {
        /// <summary>
        /// Callback arguments come in a fixed order that matches the column reads below: card
        /// number, holder, group, phone, ID, address, domain user, domain password.
        /// </summary>
        public static void Import(string pPath,Action<string,string,string,string,string,string,string,string> Itemlist,Action<string> ShowError)
        {
            string strCardNo="";
            string strName="";
            string strGroup="";
            string strphone="";
            string strID="";
            string strAddr="";
            string strDomainuser="";
            string strDomainpwd="";
            // HDR=Yes makes the first sheet row supply the column names looked up below, and
            // IMEX=1 tells Jet to read mixed-type columns as text.
            string strConn = "Provider = Microsoft.Jet.OLEDB.4.0 ; Data Source =" + pPath + ";Extended Properties='Excel 8.0;HDR=Yes;IMEX=1'";

            //通过OLEDB联接连出EXCEL 工作簿
            try
            {
                System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(strConn);
                try
                {
                    // If the connection cannot be opened, the full exception text is reported and
                    // the method returns before the callback is ever called.
                    conn.Open();
                }
                catch (Exception e)
                {
                    ShowError (e.ToString());
                    return;
                }
                
                string strExcel = "select * from [Sheet1$]";
                System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter(strExcel, conn);

                DataSet myDataSet = new DataSet();
                // Fill loads the whole sheet into memory, so the connection can be closed before
                // any row is handed out.
                myCommand.Fill(myDataSet, "[Sheet1$]");
                conn.Close();
                int iRowsCount = myDataSet.Tables["[Sheet1$]"].Rows.Count;
                // 把Excel数据全部读进来
                for (int i = 0; i < iRowsCount; i++)
                {
                    // Each header named here must exist in Sheet1. A missing column throws on the
                    // first row, and the outer catch reports it.
                    strCardNo = myDataSet.Tables["[Sheet1$]"].Rows[i]["卡号"].ToString().Trim();
                    strName = myDataSet.Tables["[Sheet1$]"].Rows[i]["持卡人"].ToString().Trim();
                    strGroup = myDataSet.Tables["[Sheet1$]"].Rows[i]["所属组"].ToString().Trim();
                    strphone = myDataSet.Tables["[Sheet1$]"].Rows[i]["电话"].ToString().Trim();
                    strID = myDataSet.Tables["[Sheet1$]"].Rows[i]["证件"].ToString().Trim();
                    strAddr = myDataSet.Tables["[Sheet1$]"].Rows[i]["地址"].ToString().Trim();
                    strDomainuser = myDataSet.Tables["[Sheet1$]"].Rows[i]["域用户名"].ToString().Trim();
                    strDomainpwd = myDataSet.Tables["[Sheet1$]"].Rows[i]["域密码"].ToString().Trim();
                    // Only rows with a non-empty card number reach the callback. This drops blank
                    // trailing rows, for example.
                    if (!string.IsNullOrEmpty(strCardNo))
                    {
                        Itemlist(strCardNo, strName, strGroup, strphone, strID, strAddr, strDomainuser, strDomainpwd);
                    }



                }
            }
            catch (Exception ex)
            {
                // The inner exception is reported when there is one, and otherwise the exception
                // itself.
                ShowError((ex.InnerException ?? ex).ToString());
                
            }

        }

    }
}
