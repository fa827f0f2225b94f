/*
 * Runs SQL against an Access database through OLE DB. GetDataTable fills a table and reports any
 * failure through sErrMsg instead of throwing. ExecuteNonQuery opens the connection itself and
 * lets exceptions reach the caller. Both build their command through CreateCommand.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

/// <summary>
/// Access 数据库访问：程序目录下的 weixin.mdb，Jet OLE DB（需要 Windows）
/// </summary>
public class AccessHelper
{
    /// <summary>
    /// Built once, when the class is first used, from the folder the executable started in.
    /// </summary>
    public static string _sConnString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Application.StartupPath + "\\weixin.mdb";

    /// <summary>
    /// 执行查询；出错时 sErrMsg 为错误信息，返回空表
    /// </summary>
    public static DataTable GetDataTable(out string sErrMsg, string sql, string connString, params OleDbParameter[] parameters)
    {
        sErrMsg = string.Empty;
        DataTable dt = new DataTable();
        try
        {
            using (OleDbConnection conn = new OleDbConnection(connString))
            using (OleDbDataAdapter adapter = new OleDbDataAdapter(CreateCommand(conn, sql, parameters)))
            {
                // Fill opens and closes the connection itself, so no Open call is needed here. On
                // an exception the table is still returned, with the message in sErrMsg.
                adapter.Fill(dt);
            }
        }
        catch (Exception ex)
        {
            sErrMsg = ex.Message;
        }
        return dt;
    }

    /// <summary>
    /// 执行SQL，返回影响的行数
    /// </summary>
    public static int ExecuteNonQuery(string sql, string connString, params OleDbParameter[] parameters)
    {
        using (OleDbConnection conn = new OleDbConnection(connString))
        {
            conn.Open();
            return CreateCommand(conn, sql, parameters).ExecuteNonQuery();
        }
    }

    private static OleDbCommand CreateCommand(OleDbConnection conn, string sql, OleDbParameter[] parameters)
    {
        OleDbCommand cmd = new OleDbCommand(sql, conn);
        // OLE DB binds parameters by position, not by name, so their order must match the ? marks
        // in the SQL.
        cmd.Parameters.AddRange(parameters);
        return cmd;
    }
}
