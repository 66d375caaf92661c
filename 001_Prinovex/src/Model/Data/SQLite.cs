/*
 * Stores offline usage records in a SQLite file named offline.db under the user's application data
 * folder and exports them as JSON. createLocalDB opens the database, creates the offline table if
 * needed and writes one record through insertOfflineInfo on the same command. getOfflineInfo reads
 * every row back over whatever connection the command carries and writes the JSON to a file in
 * that same folder.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Prinovex.Core.Net;
using Prinovex.Core.Net.Response;
using Newtonsoft.Json;
using SydeNex;
using Newtonsoft.Json.Converters;

namespace Prinovex.Model.Data
{
    public static class SQLite{
        public static void createLocalDB(string license_code, string sub_code, string hash, int count, string date){
            var folder_path = System.IO.Path.Combine(
                Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                "Prinovex5"
                );
            var path = System.IO.Path.Combine(folder_path, "offline.db");

            using (var _connection = new SQLiteConnection($@"Data Source={path}"))
            {
                _connection.Open();

                using (SQLiteCommand command = new SQLiteCommand(_connection))
                {
                    // IF NOT EXISTS lets each call reuse the table; the UNIQUE constraint over
                    // licensecode, subcode, hash and date is what INSERT OR REPLACE conflicts on.
                    command.CommandText =
                    "CREATE TABLE IF NOT EXISTS offline(" +
                        "licensecode VARCHAR(10) NOT NULL," +
                        "subcode VARCHAR(3)," +
                        "hash VARCHAR(32) NOT NULL," +
                        "count INT(11) NOT NULL," +
                        "date DateTime NOT NULL," +
                        "UNIQUE(licensecode, subcode, hash, date)" +
                    ")";
                    command.ExecuteNonQuery();

                    command.insertOfflineInfo(license_code, sub_code, hash, count, date);
                }
            }
        }

        public static void createLocalDBToJson()
        {

        }
    }

    public static class SQLiteExtension
    {
        public static void insertOfflineInfo(this SQLiteCommand command,string license_code, string sub_code, string hash, int count, string date)
        {

            // A row with the same licensecode, subcode, hash and date is replaced: inserting count
            // 5 then count 6 for the same four values leaves one row with count 6. SQLite treats
            // NULLs as distinct in UNIQUE, so rows with a null subcode never conflict.
            command.CommandText =
            "INSERT OR REPLACE INTO "+
                "offline(licensecode, subcode, hash, count, date) " +
                "VALUES("+
                    "@licensecode, "+
                    "@subcode, "+
                    "@hash, "+
                    "@count, @date)";
            // Clears earlier parameters so the same command can be reused for this insert.
            command.Parameters.Clear();
            command.Parameters.AddWithValue("@licensecode", license_code);
            command.Parameters.AddWithValue("@subcode", sub_code);
            command.Parameters.AddWithValue("@hash", hash);
            command.Parameters.AddWithValue("@count", count);
            command.Parameters.AddWithValue("@date", date);

            command.ExecuteNonQuery();
        }

        public static void getOfflineInfo(this SQLiteCommand command)
        {
            var folder_path = System.IO.Path.Combine(
                Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                "Prinovex5"
                );
            var path = System.IO.Path.Combine(folder_path, "offlinejson");

            var offline_info_table = new LocalDBOfflineInfo();

            // Reads columns by position, so it relies on the CREATE TABLE column order:
            // licensecode, subcode, hash, count, date.
            command.CommandText =
            "SELECT * FROM offline";
            var result = command.ExecuteReader();
            while (result.Read()){
                // Each row overwrites the codes and hash while appending its count and date, so
                // the JSON holds the last row's codes and every row's count/date pair.
                offline_info_table.License_Code = result.GetString(0);
                offline_info_table.Sub_Code = result.GetString(1);
                offline_info_table.Hash = result.GetString(2);

                var count_and_date = new CountAndDateInfo();
                count_and_date.Count = result.GetInt32(3);
                count_and_date.Date = result.GetString(4);
                offline_info_table.CountAndDate.Add(count_and_date);

                System.Console.WriteLine("License = "+result.GetString(0)+", Sub = "+result.GetString(1));
                System.Console.WriteLine($"count = {result.GetInt32(3)}, date = {result.GetString(4)}");
            }
            try
            {
                // FileMode.Create replaces any earlier file; a write failure is logged and not
                // rethrown.
                using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                using (var sw = new StreamWriter(fs))
                {
                    sw.WriteLine(offline_info_table.convertToJson());
                }
            }
            catch (Exception e)
            {
                Log.write(e);
            }

        }



    }

}
