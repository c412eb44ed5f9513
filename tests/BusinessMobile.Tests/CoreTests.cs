using System;
using System.Data.SQLite;
using System.IO;
using BriraRa;
using Xunit;

namespace BusinessMobile.Tests
{
    public class CoreTests
    {
        static string TempFile(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "bm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        static string Scalar(string db, string sql)
        {
            using (SQLiteConnection cn = new SQLiteConnection("Data Source=" + db))
            {
                cn.Open();
                SQLiteCommand cmd = cn.CreateCommand();
                cmd.CommandText = sql;
                return Convert.ToString(cmd.ExecuteScalar());
            }
        }

        [Fact]
        public void SettingsValueIsReadByANewInstance()
        {
            string path = TempFile("profiles.db");
            new Settings(SettingDefaults.Values).SetValue(SettingKeys.ProfilePath, path);
            Settings again = new Settings(SettingDefaults.Values);
            Assert.Equal(path, again.GetString(SettingKeys.ProfilePath));

            again.SetValueOverride(SettingKeys.ProfilePath, "other");
            Assert.Equal("other", again.GetString(SettingKeys.ProfilePath));
            Assert.Equal(path, new Settings(SettingDefaults.Values).GetString(SettingKeys.ProfilePath));
            again.SetValue(SettingKeys.ProfilePath, "");
        }

        [Fact]
        public void MissingProfileDatabaseIsCreatedWithItsTables()
        {
            string path = TempFile("profiles.db");
            new ProfilesData(path).Close();
            Assert.Equal("2.1", Scalar(path, "SELECT Ver FROM Version WHERE Id = 1"));
            Assert.Equal("0", Scalar(path, "SELECT COUNT(*) FROM AzSettings"));
            Assert.Equal("0", Scalar(path, "SELECT COUNT(*) FROM ConSettings"));
        }

        [Fact]
        public void ProfileDatabase20IsMigrated()
        {
            string path = TempFile("profiles.db");
            new ProfilesData(path).Close();
            using (SQLiteConnection cn = new SQLiteConnection("Data Source=" + path))
            {
                cn.Open();
                SQLiteCommand cmd = cn.CreateCommand();
                cmd.CommandText = "SELECT sql FROM sqlite_master WHERE name = 'AzSettings'";
                string ddl = ((string)cmd.ExecuteScalar()).Replace("CodAge nvarchar(5) NULL, ", "");
                cmd.CommandText = "DROP TABLE AzSettings; " + ddl + "; UPDATE Version SET Ver = '2.0'";
                cmd.ExecuteNonQuery();
            }
            new ProfilesData(path).Close();
            Assert.Equal("2.1", Scalar(path, "SELECT Ver FROM Version WHERE Id = 1"));
            Assert.Equal("0", Scalar(path, "SELECT COUNT(CodAge) FROM AzSettings"));
        }
    }
}
