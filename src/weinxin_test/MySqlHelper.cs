/*
 * Runs each MySQL command on its own connection. PrepareCommand opens the connection, sets the
 * command type and attaches any parameters, and the using blocks close everything once the result
 * is returned. No errors are caught, so they reach the caller.
 */
using System.Data;
using MySql.Data.MySqlClient;

/// <summary>
/// MySQL 数据库访问
/// </summary>
public class MySqlHelper
{
    /// <summary>
    /// 连接字符串，由 config.ini 的 [MySql] Mysql 解密得到
    /// </summary>
    public static string Conn = string.Empty;

    /// <summary>
    /// 执行SQL，返回影响的行数
    /// </summary>
    public static int ExecuteNonQuery(string connectionString, CommandType cmdType, string cmdText, params MySqlParameter[] commandParameters)
    {
        using (MySqlConnection conn = new MySqlConnection(connectionString))
        using (MySqlCommand cmd = PrepareCommand(conn, cmdType, cmdText, commandParameters))
        {
            return cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// 执行查询，返回结果集
    /// </summary>
    public static DataSet GetDataSet(string connectionString, CommandType cmdType, string cmdText, params MySqlParameter[] commandParameters)
    {
        using (MySqlConnection conn = new MySqlConnection(connectionString))
        using (MySqlCommand cmd = PrepareCommand(conn, cmdType, cmdText, commandParameters))
        using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
        {
            DataSet ds = new DataSet();
            // The adapter finds the connection already open and leaves it open, and the outer
            // using closes it afterwards.
            adapter.Fill(ds);
            return ds;
        }
    }

    private static MySqlCommand PrepareCommand(MySqlConnection conn, CommandType cmdType, string cmdText, MySqlParameter[] commandParameters)
    {
        conn.Open();
        MySqlCommand cmd = new MySqlCommand(cmdText, conn);
        cmd.CommandType = cmdType;
        // A null array is skipped, so callers may pass null in place of parameters.
        if (commandParameters != null)
        {
            cmd.Parameters.AddRange(commandParameters);
        }
        return cmd;
    }
}
