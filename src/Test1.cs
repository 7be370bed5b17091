/*
 * Opens game.db under streaming assets. If testTable is not found, it creates the table with two
 * text columns and inserts rows 001 and 002. Otherwise it updates the row whose test_config_id is
 * 001, then closes the connection.
 */
using UnityEngine;

public class Test1 : MonoBehaviour
{
    private int counts = 0;
    private bool isExist;

    // Use this for initialization
    void Start()
    {
        string connectionString = "data source=" + Application.streamingAssetsPath + "/DB/game.db";
        CocoSqliteDBHelper dbHelper = new CocoSqliteDBHelper(connectionString);
        // A count of 0 selects the create-and-fill branch, and any other count selects the update
        // branch.
        counts = dbHelper.FindTable("testTable", connectionString);
        print(counts);
        if (counts == 0)
        {
            print(counts);
            dbHelper.CreateTable("testTable", new string[]
            {
            "test_config_id",
            "test_config_data"
            }
            , new string[]
            {
            "text",
            "text"
            });

            // Values go into the SQL as parameters, so they carry no quotes of their own.
            dbHelper.InsertInto("testTable", new string[]
                {
                 "001",
                 "111111"
                } );
            dbHelper.InsertInto("testTable", new string[]
                {
                 "002",
                 "222222"
                } );
        }
        else 
        {
            dbHelper.UpdateInto("testTable", new string[] { "test_config_id", "test_config_data" }, new string[] {"001_001","111111_001"}, "test_config_id", "001");
        }

        // Both branches end here, so the helper's connection is closed whether the table was
        // created or updated.
        dbHelper.CloseSqlConnection();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
