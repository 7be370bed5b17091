using System.Collections.Generic;
using Microsoft.Data.Sqlite;

// The game's SQLite helper. Table and column names come from the caller's code; values always
// go in as parameters.
public class CocoSqliteDBHelper
{
    private SqliteConnection mConnection;

    public CocoSqliteDBHelper(string connectionString)
    {
        mConnection = Open(connectionString);
    }

    // How many tables of that name exist in the database the connection string names.
    public int FindTable(string tableName, string connectionString)
    {
        using (SqliteConnection lConnection = Open(connectionString))
        {
            SqliteCommand lCommand = lConnection.CreateCommand();
            lCommand.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @name";
            lCommand.Parameters.AddWithValue("@name", tableName);
            return System.Convert.ToInt32(lCommand.ExecuteScalar());
        }
    }

    public void CreateTable(string tableName, string[] colNames, string[] colTypes)
    {
        List<string> lCols = new List<string>();
        for (int i = 0; i < colNames.Length; i++)
        {
            lCols.Add(colNames[i] + " " + colTypes[i]);
        }
        Execute("CREATE TABLE " + tableName + " (" + string.Join(", ", lCols) + ")", new string[0]);
    }

    public void InsertInto(string tableName, string[] values)
    {
        List<string> lNames = new List<string>();
        for (int i = 0; i < values.Length; i++)
        {
            lNames.Add("@p" + i);
        }
        Execute("INSERT INTO " + tableName + " VALUES (" + string.Join(", ", lNames) + ")", values);
    }

    // Sets cols to colsValues on the rows whose selectKey equals selectValue.
    public void UpdateInto(string tableName, string[] cols, string[] colsValues, string selectKey, string selectValue)
    {
        List<string> lSets = new List<string>();
        List<string> lValues = new List<string>(colsValues);
        for (int i = 0; i < cols.Length; i++)
        {
            lSets.Add(cols[i] + " = @p" + i);
        }
        lValues.Add(selectValue);
        Execute("UPDATE " + tableName + " SET " + string.Join(", ", lSets) + " WHERE " + selectKey + " = @p" + cols.Length, lValues.ToArray());
    }

    public void CloseSqlConnection()
    {
        mConnection.Close();
    }

    // Unpooled, so a closed helper keeps no handle on the file (a later helper sees the file as it is).
    private static SqliteConnection Open(string connectionString)
    {
        SqliteConnectionStringBuilder lBuilder = new SqliteConnectionStringBuilder(connectionString);
        lBuilder.Pooling = false;
        SqliteConnection lConnection = new SqliteConnection(lBuilder.ToString());
        lConnection.Open();
        return lConnection;
    }

    private void Execute(string sql, string[] values)
    {
        SqliteCommand lCommand = mConnection.CreateCommand();
        lCommand.CommandText = sql;
        for (int i = 0; i < values.Length; i++)
        {
            lCommand.Parameters.AddWithValue("@p" + i, values[i]);
        }
        lCommand.ExecuteNonQuery();
    }
}
