using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BriraRa;
using LorleTec.Core.Config;
using Xunit;

namespace BusinessMobile.Tests
{
    /// <summary>
    /// BusMobile's Config, Opzioni, Licenza, Aggiorna and Connetti.
    /// </summary>
    public class ConfigTests
    {
        /// <summary>
        /// Only instance non-public members are found: a public or static member gives null, and
        /// the call on it then throws NullReferenceException.
        /// </summary>
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, Private).GetValue(o);
        }

        static void Call(object o, string method, params object[] args)
        {
            o.GetType().GetMethod(method, Private).Invoke(o, args);
        }

        /// <summary>
        /// Runs act while a background thread answers Yes to every message box and closes the error
        /// form; returns the error's text, if one was shown.
        /// </summary>
        static string Answering(Action act)
        {
            string error = null;
            bool running = true;
            HashSet<Form> answered = new HashSet<Form>();
            Thread closer = new Thread(() =>
            {
                while (running)
                {
                    try
                    {
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                        {
                            // Message boxes are matched by type name, because their type is not
                            // referenced here.
                            bool box = form.GetType().Name == "MessageBoxForm";
                            if (!box && !(form is frmError))
                                continue;
                            // The set is used both by this thread and by the form's own thread, so
                            // every access takes the lock.
                            lock (answered)
                                if (answered.Contains(form))
                                    continue;
                            // on the form's own thread, once, and only while it is shown
                            form.BeginInvoke((Action)(() =>
                            {
                                // The poller can queue the same form again before the first
                                // BeginInvoke runs. Checking Add on the form's thread makes sure
                                // each form is answered only once.
                                lock (answered)
                                    if (form.IsDisposed || !form.Visible || !answered.Add(form))
                                        return;
                                if (box)
                                    form.DialogResult = DialogResult.Yes;
                                else
                                {
                                    // The error's text is the text of all of the error form's
                                    // TextBoxes, one per line.
                                    error = string.Join("\n", form.Controls.OfType<TextBox>().Select(t => t.Text));
                                    form.Close();
                                }
                            }));
                        }
                    }
                    catch (Exception) { }
                    Thread.Sleep(100);
                }
            }) { IsBackground = true };
            closer.Start();
            try
            {
                act();
            }
            finally
            {
                // The poller stops within about 100 ms after act returns. Join waits for it, so no
                // new answers are queued once this method has returned.
                running = false;
                closer.Join();
            }
            return error;
        }

        /// <summary>
        /// The arguments of the program named exe that act starts from this process, as the
        /// program receives them; the program is stopped as soon as they are read. Stopped while
        /// it writes the suite's Settings.xml, it would leave that file empty for every later
        /// program, so the file is put back as it was.
        /// </summary>
        static string[] Started(string exe, Action act)
        {
            // A started program is found as a process in /proc whose parent id is this process.
            int self = Process.GetCurrentProcess().Id;
            string[] argv = null;
            Process started = null;
            string settings = Path.Combine(Shared.ApplicationPath, "Settings.xml");
            // The file is read before act, so it can be put back even if the killed program
            // truncated it.
            byte[] saved = File.Exists(settings) ? File.ReadAllBytes(settings) : null;
            Thread watcher = new Thread(() =>
            {
                // At most 1500 rounds of 20 ms each, about 30 seconds plus scan time. After that
                // argv stays null, and Parse fails on it.
                for (int n = 0; argv == null && n < 1500; n++)
                {
                    foreach (string dir in Directory.GetDirectories("/proc"))
                    {
                        try
                        {
                            string stat = File.ReadAllText(dir + "/stat");
                            // The command name in parentheses may contain spaces, so the fields
                            // are counted after the last ')'. For "12 (a b) S 99 …", the text
                            // after ") " is "S 99 …", and field [1] is the parent id 99.
                            if (int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]) != self)
                                continue;
                            // cmdline separates arguments with NUL and ends with one. Trimming
                            // first avoids an empty last argument.
                            string[] cmd = File.ReadAllText(dir + "/cmdline").TrimEnd('\0').Split('\0');
                            // The command line may begin with a host program, so only the entries
                            // after the one ending in /exe are the program's arguments.
                            int i = Array.FindIndex(cmd, a => a.EndsWith("/" + exe));
                            if (i < 0)
                                continue;
                            started = Process.GetProcessById(int.Parse(Path.GetFileName(dir)));
                            // argv is set only after Kill succeeds. If Kill throws, the same
                            // process is tried again in the next round.
                            started.Kill();
                            argv = cmd.Skip(i + 1).ToArray();
                        }
                        catch (Exception) { }
                    }
                    Thread.Sleep(20);
                }
            }) { IsBackground = true };
            watcher.Start();
            act();
            watcher.Join();
            if (started != null)
                started.WaitForExit();
            if (saved != null)
                File.WriteAllBytes(settings, saved);
            else
                File.Delete(settings);
            return argv;
        }

        /// <summary>
        /// The program's own command-line check (Velrorix.Program.ParseCmdLine) on args.
        /// </summary>
        static object Parse(string exe, string[] args)
        {
            Assert.NotNull(args);
            // The program is loaded from the test output folder, so the exe has to be copied
            // there.
            Type type = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe)).GetType("Velrorix.Program", true);
            object p = Activator.CreateInstance(type, true);
            // The arguments must pass the program's own check, not just be present.
            Assert.True((bool)type.GetMethod("ParseCmdLine", Private).Invoke(p, new object[] { args }));
            return p;
        }

        [Fact]
        public void InitDatabaseBringsTheWholeDatabaseToANewDevice()
        {
            // A fresh folder for each run, so One.db and Profiles.db from earlier runs are never
            // reused.
            string dir = Path.Combine(Path.GetTempPath(), "bm-cfg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            using (SynchronizeTests.Server server = new SynchronizeTests.Server(dir))
            {
                // a new device: an empty profile database, no company, no One.db
                Device.Reset();
                // The override applies only to this Settings instance and is not persisted, as
                // SettingsValueIsReadByANewInstance shows.
                Shared.Settings.SetValueOverride(SettingKeys.ProfilePath, Path.Combine(dir, "Profiles.db"));
                Shared.fs = new FormsStack();
                frmSetting form = (frmSetting)Shared.fs.PushForm(typeof(frmSetting));
                form.Show();
                Application.DoEvents();
                Field<Control>(form, "txtCodAge").Text = "A1";
                // a new connection in place of the demo one
                Call(form, "cmdConnOper_Click", Field<Button>(form, "cmdConnNew"), EventArgs.Empty);
                Field<Control>(form, "txtDesConn").Text = "Locale";
                Field<Control>(form, "txtServerURL").Text = "127.0.0.1:" + server.Port;

                // Null means no error form was shown during the init.
                Assert.Null(Answering(() => Call(form, "mnuReinit_Click", null, EventArgs.Empty)));

                // the program is closed to end the init
                Assert.Equal(DialogResult.Cancel, form.DialogResult);
                Assert.Equal(Path.Combine(dir, "One.db"), Shared.GetCurrentParamAz.PathDb);
                Assert.Equal(1, OneData.Data.ExecuteScalarInt("select count(*) from TbAgenti where Cod = 'A1'"));
                Assert.Equal("B30,RD", OneData.Data.ExecuteScalarString("select group_concat(Cod) from (select Cod from TbPaga order by Cod)"));
                // After the init, the local schema version is recorded as non-zero.
                Assert.NotEqual(0, Shared.Options.ReadValue("LocalSchemaVer", 0, "BriraRa", "Preference").AsInt);
                form.Dispose();
                Device.Reset();
            }
        }

        [Fact]
        public void AnOptionSavedInOptionsIsReadBack()
        {
            using (new Device())
            {
                Shared.fs = new FormsStack();
                frmOptions form = (frmOptions)Shared.fs.PushForm(typeof(frmOptions));
                form.Show();
                // Each item's Tag is a KeyValuePair. Single throws unless exactly one item holds
                // DEC_QTA.
                Field<ListView>(form, "listViewKey").Items.Cast<ListViewItem>()
                    .Single(i => ((KeyValuePair<string, OptionKeyObject>)i.Tag).Key == OptionGlobal.KeyName.DEC_QTA).Selected = true;
                Field<Control>(form, "textBoxValue").Text = "3";

                Assert.Null(Answering(() => Call(form, "SaveAndClose")));
                Assert.Equal(3, OptionGlobal.ReadDecQta());
            }
        }

        [Fact]
        public void AColumnLayoutSavedTwiceKeepsTheSecondChange()
        {
            using (new Device())
            {
                ProfileGrid grid = ProfileGrid.SimpleTable("TbTest");
                grid.SortField = "Cod";
                Assert.Null(Answering(() => ProfileGrid.Save(grid)));
                grid.SortField = "Starec";
                Assert.Null(Answering(() => ProfileGrid.Save(grid)));
                ProfileGrid again = ProfileGrid.SimpleTable("TbTest");
                ProfileGrid.Load(again);
                Assert.Equal("Starec", again.SortField);

                // back to the default layout, then a change saved again
                grid.DefaultTemplate();
                grid.SortField = "Cod";
                Assert.Null(Answering(() => ProfileGrid.Save(grid)));
                again = ProfileGrid.SimpleTable("TbTest");
                ProfileGrid.Load(again);
                Assert.Equal("Cod", again.SortField);
            }
        }

        [Fact]
        public void LicenseStatusFromTheServerIsNotActive()
        {
            using (new Device())
            {
                Shared.fs = new FormsStack();
                frmLicenza form = (frmLicenza)Shared.fs.PushForm(typeof(frmLicenza));
                // The four boxes, concatenated, must equal the device guid in "N" form: 32 hex
                // digits with no dashes.
                Assert.Equal(Shared.Device.GetDeviceGuid().ToString("N"),
                    string.Concat(new[] { "txtCod1", "txtCod2", "txtCod3", "txtCod4" }.Select(n => Field<Control>(form, n).Text)));
                // the company's own connection, as synchronize picks it
                Shared.GetCurrentParamAz.LeggiCon(1, 1);

                Assert.Null(Answering(() => Call(form, "buttonCheckStatus_Click", null, EventArgs.Empty)));
                Assert.Equal("NON VALIDA", Field<Control>(form, "lblStato").Text);
                form.Dispose();
            }
        }

        [Fact]
        public void AggiornaStartsTheUpdaterWithACommandLineItAccepts()
        {
            using (Device device = new Device())
            {
                Shared.fs = new FormsStack();
                string[] args = null;
                string error = null;
                // on a thread of its own: the program's exit (Application.Exit) ends that thread's loop
                Thread t = new Thread(() =>
                {
                    Form main = new Form();
                    // The updater is started only once the form is shown, so this thread's message
                    // loop is running to answer boxes and to handle Application.Exit.
                    main.Shown += (s, e) => error = Answering(() => args = Started("updater.exe", Shared.UpdateProgram));
                    Application.Run(main);
                }) { IsBackground = true };
                t.Start();
                // The updater's arguments are read only after the program has exited.
                Assert.True(t.Join(TimeSpan.FromMinutes(2)), "the program did not exit");

                Assert.Null(error);
                object p = Parse("updater.exe", args);
                Assert.Equal(device.Profiles, Field<string>(p, "profilePath"));
                Assert.Equal(Shared.ExecutablePath, Field<string>(p, "callbackexe"));
            }
        }

        [Fact]
        public void ConnettiStartsSynchronizeWithACommandLineItAccepts()
        {
            using (Device device = new Device())
            {
                frmMain main = CustomerTests.Menu();
                string[] args = Started("synchronize.exe", () => Call(main, "DoSynchronize"));

                object p = Parse("synchronize.exe", args);
                Assert.Equal(device.Profiles, Field<string>(p, "profilePath"));
                Assert.Equal("A1", Field<string>(p, "codAge"));
                Assert.Equal(11, Field<int>(p, "codMag"));
                Assert.Equal(Shared.Magaz.Targa, Field<string>(p, "targa"));
                main.Dispose();
            }
        }
    }
}
