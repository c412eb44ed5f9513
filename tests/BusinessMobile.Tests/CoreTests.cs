using System;
using System.Data.SQLite;
using System.IO;
using BriraRa;
using Xunit;

// The programs keep their state in statics (Shared, OneData) and print into the current folder:
// the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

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

        static void Exec(string db, string sql)
        {
            using (SQLiteConnection cn = new SQLiteConnection("Data Source=" + db))
            {
                cn.Open();
                SQLiteCommand cmd = cn.CreateCommand();
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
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
        public void OptionIsReadBackAndAMissingKeyGivesItsDefault()
        {
            string profiles = TempFile("profiles.db");
            string one = Path.Combine(Path.GetDirectoryName(profiles), "One.db");
            new ProfilesData(profiles).Close();
            Exec(profiles, "INSERT INTO AzSettings (Cod, CodAge, pathdb, pathcat, def) VALUES (1, '1', '" + one + "', '" + Path.GetDirectoryName(one) + "', 1)");
            Exec(one, "CREATE TABLE Opzioni (Id bigint PRIMARY KEY, Guid uniqueidentifier, StaRec tinyint, VerRec bigint, DataIns datetime, " +
                "DataMod datetime, UidIns varchar(20), UidMod varchar(20), Fam varchar(3), Nome varchar(200), Area varchar(20), " +
                "Azienda smallint, Dispositivo varchar(50), Username varchar(20), Ambito varchar(200), Tipo tinyint, Val varchar(4000))");
            Shared.Settings.SetValueOverride(SettingKeys.ProfilePath, profiles);

            Shared.Options.WriteValue(new LorleTec.Core.Config.OptionValue("BriraRa", "Blocco cliente", "B"), "Globali");
            Assert.Equal("B", Shared.Options.ReadValue("Blocco cliente", "", "BriraRa", "Globali").AsString);
            Assert.Equal(7, Shared.Options.ReadValue("Non scritta", 7, "BriraRa", "Globali").AsInt);
            Shared.Options.WriteValue(new LorleTec.Core.Config.OptionValue("BriraRa", "Colore", System.Drawing.Color.Red), "Globali");
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), Shared.Options.ReadValue("Colore", System.Drawing.Color.Empty, "BriraRa", "Globali").AsColor.ToArgb());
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
