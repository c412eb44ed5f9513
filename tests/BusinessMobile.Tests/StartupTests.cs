using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BriraRa;
using BriraRa.Sync;
using Xunit;

namespace BusinessMobile.Tests
{
    /// <summary>
    /// A device as BusMobile finds it: a profile database with company 1 for agent A1 and its
    /// connection, and One.db brought down from the sync stand-in. Shared's caches are emptied so
    /// that the program reads this device.
    /// </summary>
    public sealed class Device : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "bm-dev-" + Guid.NewGuid().ToString("N"));
        public readonly string Profiles, OneDb;
        readonly SynchronizeTests.Server server;

        public Device()
        {
            Directory.CreateDirectory(Dir);
            Profiles = Path.Combine(Dir, "Profiles.db");
            OneDb = Path.Combine(Dir, "One.db");
            server = new SynchronizeTests.Server(Dir);
            SyncOptions o = SynchronizeTests.Device(Dir, server.Port);
            SynchronizeTests.Sync(new SyncBriraRaClient(o), o);
            o.Storage.Close();

            Reset();
            ProfilesData profiles = new ProfilesData(Profiles);
            profiles.ExecuteNonQuery("INSERT INTO AzSettings (Cod, Des, CodAge, pathdb, pathcat, def) VALUES (1, 'Az 1', 'A1', '" + OneDb + "', '" + Dir + "', 1)");
            profiles.ExecuteNonQuery("INSERT INTO ConSettings (CodAz, Cod, Des, iisserver, def) VALUES (1, 1, 'Locale', '127.0.0.1:" + server.Port + "', 1)");
            profiles.Close();
            Shared.Settings.SetValueOverride(SettingKeys.ProfilePath, Profiles);
        }

        /// <summary>
        /// Forgets the databases, options, company and agent that an earlier test left in Shared.
        /// </summary>
        public static void Reset()
        {
            Shared.CloseAllDatabases();
            foreach (string name in new[] { "options", "currparamaz", "agenti", "magaz" })
                typeof(Shared).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(Shared).GetField("targa", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "");
            typeof(OneData).GetField("oneData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        public void Dispose()
        {
            server.Dispose();
            Reset();
        }
    }

    public class StartupTests
    {
        /// <summary>
        /// The splash timer's tick, which stops the timer and runs Startup: a frmMain left with its
        /// timer running would start again in a later test's message loop.
        /// </summary>
        internal static void Startup(frmMain main)
        {
            typeof(frmMain).GetMethod("timerSplash_Tick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, new object[] { null, EventArgs.Empty });
        }

        [Fact]
        public void StartReadsTheAgentAndShowsTheMenu()
        {
            using (Device device = new Device())
            {
                Shared.CommandOptions.args = new[] { "-nosplash", "-uitest" };
                Shared.fs = new FormsStack();
                frmMain main = new frmMain();
                Startup(main);

                Assert.Equal("A1", Shared.Agenti.Cod);
                Assert.Equal(11, Shared.Magaz.Cod);
                // the menu panel draws on the form: its buttons are those of the three pages
                EventHandlerList events = (EventHandlerList)typeof(Component).GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
                Delegate paint = events[typeof(Control).GetField("PaintEvent", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)];
                MenuPanel panel = paint.GetInvocationList().Select(d => d.Target).OfType<MenuPanel>().Single();
                ArrayList buttons = (ArrayList)typeof(MenuPanel).GetField("imgbuttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                string[] texts = buttons.Cast<ImgButton>().Select(b => b.Text).Where(t => t != "").ToArray();
                Assert.Equal(new[] { "Clienti", "Giro visite", "Pagamenti", "Nuovo doc", "Apri doc", "Connetti", "Articoli", "Frequenti",
                    "Catalogo", "Storico", "Azienda", "Versamenti", "Config.", "Opzioni.", "Licenza", "Aggiorna", "Info", "Esci" }, texts);
                main.Dispose();
            }
        }

        [Fact]
        public void AWrongPasswordIsRefused()
        {
            using (new Device())
            {
                // the login is asked for only when the option "No login" is off
                Shared.Options.WriteValue(new LorleTec.Core.Config.OptionValue(LorleTec.Core.Config.OptionGlobal.CATEGORY,
                    LorleTec.Core.Config.OptionGlobal.KeyName.NO_LOGIN, 0), LorleTec.Core.Config.OptionGlobal.CHIAVE_GLOBALE);
                frmSettingTarga form = new frmSettingTarga();
                form.InitUI();
                form.PasswordToMatch = LorleTec.Core.Utils.Crypto.EncodePassword("segreta");
                Control password = form.Controls.Find("txtPassword", true)[0];
                MethodInfo validate = typeof(frmSettingTarga).GetMethod("ValidatePassword", BindingFlags.Instance | BindingFlags.NonPublic);

                password.Text = "sbagliata";
                Assert.False((bool)validate.Invoke(form, null));
                password.Text = "segreta";
                Assert.True((bool)validate.Invoke(form, null));
                form.Dispose();
            }
        }
    }
}
