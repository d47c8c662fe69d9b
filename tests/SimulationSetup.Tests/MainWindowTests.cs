/*
 * Drives the main window through its menus, toolbar and canvas, then checks what it shows, what it
 * writes to disk and which programs it starts. Each test uses the window, canvas and settings
 * dialog inherited from CanvasTest, placing devices on the canvas and pressing items by their Name
 * keys. Tests that launch programs first put a folder at the front of PATH, so the window's
 * process starts resolve to scripts in that folder. Tests that change the shared settings file
 * copy its text first and write it back in a finally block.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using MainWindow = SimulationSetup.SimulationSetup;

namespace SimulationSetup.Tests
{
    /// <summary>
    /// The main window, its menus and its toolbar.
    /// </summary>
    public class MainWindowTests : CanvasTest
    {
        /// <summary>
        /// Returns the item texts in menu order with separators dropped, so the expected arrays
        /// list only the visible entries.
        /// </summary>
        private static string[] Texts(ToolStripItemCollection items)
        {
            return items.Cast<ToolStripItem>().Where(i => !(i is ToolStripSeparator)).Select(i => i.Text).ToArray();
        }

        /// <summary>
        /// Looks up a top-level menu by its Name key; the indexer gives null for an unknown name,
        /// and the cast throws for an item that is not a menu item.
        /// </summary>
        private ToolStripMenuItem Menu(string name)
        {
            return (ToolStripMenuItem)main.MainMenuStrip.Items[name];
        }

        /// <summary>
        /// A connected network of a device and a KNXnet router on a switch, in a new project.
        /// </summary>
        private string NewProject()
        {
            // The switch sits at (300, 300), and each Connect drags from a device's own position
            // to it, so both end points end up wired to the switch.
            Place("AddSwitchButton", 300, 300);
            Place("AddKNXIPDeviceButton", 100, 100);
            Place("AddKNXnetRouterButton", 500, 100);
            Connect(new Point(100, 100), new Point(300, 300));
            Connect(new Point(500, 100), new Point(300, 300));
            // The name and a new empty folder are set directly on the settings without opening the
            // dialog; callers use the returned folder to find the written files.
            settings.ProjectName = "net1";
            settings.ProjectFolder = NewFolder();
            return settings.ProjectFolder;
        }

        [Fact]
        public void StartOpensTheMenusTheToolbarAndTheCanvasWithTheSavedDefaults()
        {
            // The "10" in the toolbar list is the end time box's text, loaded from the saved
            // settings.
            Assert.Equal("SimulationBuilder", main.Text);
            Assert.Equal(new[] { "File", "Edit" }, Texts(main.MainMenuStrip.Items));
            Assert.Equal(new[] { "New Project", "Save Project", "Import Project" }, Texts(Menu("fileToolStripMenuItem").DropDownItems));
            Assert.Equal(new[] { "Settings" }, Texts(Menu("editToolStripMenuItem").DropDownItems));
            Assert.Equal(new[] { "Connection", "KNX IP Device", "KNX IP Router", "KNXnet Router", "Switch", "10", "Simulate", "Analyze" },
                Texts(Toolbar.Items));
            Assert.Contains(ws, main.Controls.Cast<Control>());
            // Same compares references: the canvas and the property window must share the
            // settings' template objects rather than hold equal copies.
            Assert.Same(settings.StandardD, ws.AllDevices.StandardD);
            Assert.Same(settings.StandardR, ws.PropertyWindow.StandardR);
        }

        [Fact]
        public void TheEndTimeBoxTakesDigitsOnlyAndFollowsTheSettings()
        {
            ToolStripItem box = Toolbar.Items["toolStripTextBox1"];
            // The binding runs both ways: a value set on the settings appears in the box, and text
            // put into the box is stored back.
            settings.SimulationEndTime = "42";
            Assert.Equal("42", box.Text);
            box.Text = "30";
            Assert.Equal("30", settings.SimulationEndTime);

            // ProcessDialogKey returns true when the box consumes a key; digits, keypad digits and
            // Backspace must pass through as false, while a letter is swallowed.
            Assert.False((bool)Raise(box, "ProcessDialogKey", Keys.D7));
            Assert.False((bool)Raise(box, "ProcessDialogKey", Keys.Back));
            Assert.True((bool)Raise(box, "ProcessDialogKey", Keys.A));
            Assert.False((bool)Raise(box, "ProcessDialogKey", Keys.NumPad7));
            // The key press path is checked separately: a letter is marked Handled so it never
            // reaches the text, and a digit is left alone.
            KeyPressEventArgs letter = new KeyPressEventArgs('a'), digit = new KeyPressEventArgs('5');
            Raise(box, "OnKeyPress", letter);
            Raise(box, "OnKeyPress", digit);
            Assert.True(letter.Handled);
            Assert.False(digit.Handled);
        }

        [Fact]
        public void NewProjectOpensTheSettingsOnTheProjectTab()
        {
            // Starts at -1 so the assertion fails if the dialog is never shown.
            int shownTab = -1;
            // Records the selected tab when the dialog appears and closes it at once, so the menu
            // click returns and the test never waits on input.
            settings.Shown += (sender, e) =>
            {
                shownTab = settings.tabControl1.SelectedIndex;
                settings.Close();
            };

            Menu("fileToolStripMenuItem").DropDownItems["newProjectToolStripMenuItem"].PerformClick();

            // Index 1 is the project tab.
            Assert.Equal(1, shownTab);
        }

        [Fact]
        public void AnalyzeOpensTheProjectsVectorFileInTheViewerAndSkipsAnEmptyOne()
        {
            // Writes a shell script named plove.exe that appends its working directory and first
            // argument to the started file; chmod makes it runnable, and its folder goes first on
            // PATH so the viewer launch finds it.
            string viewer = NewFolder(), output = Path.Combine(viewer, "started");
            File.WriteAllText(Path.Combine(viewer, "plove.exe"), "#!/bin/sh\necho \"$(pwd) $1\" >> " + output + "\n");
            Process.Start("chmod", "+x " + Path.Combine(viewer, "plove.exe")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", viewer + Path.PathSeparator + path);
            try
            {
                string folder = settings.ProjectFolder = NewFolder();
                settings.ProjectName = "net1";
                // An empty vector file must not start the viewer, so after this click the started
                // file stays absent.
                File.WriteAllText(Path.Combine(folder, "omnetpp.vec"), "");
                Toolbar.Items["toolStripButtonAnalyse"].PerformClick();

                // A vector line with one sample row makes the file non-empty, so this second click
                // must start the viewer.
                File.WriteAllText(Path.Combine(folder, "omnetpp.vec"), "vector 0 net1.host1 delay\n0\t1.5\t2\n");
                Toolbar.Items["toolStripButtonAnalyse"].PerformClick();

                // The viewer runs as a separate process, so the test polls up to 100 times at 100
                // ms, about 10 s, until the script has written something.
                for (int wait = 0; wait < 100 && !(File.Exists(output) && new FileInfo(output).Length > 0); wait++)
                    System.Threading.Thread.Sleep(100);
                // Exactly one line proves that the first click started nothing and that the second
                // ran in the project folder with omnetpp.vec as its argument.
                Assert.Equal(new[] { folder + " omnetpp.vec" }, File.ReadAllLines(output));
            }
            finally
            {
                // PATH is restored even on failure, so later tests do not pick up the script.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void SaveProjectWritesTheFourFilesAndKeepsAnExistingRoutingFile()
        {
            string folder = NewProject();
            Toolbar.Items["toolStripTextBox1"].Text = "25";
            // A routing file is written before saving, and the save must leave it as it is.
            File.WriteAllText(Path.Combine(folder, "mchost1.mrt"), "# kept");
            // NED was off when the settings were last closed and is turned on in File > New Project.
            settings.SaveToNED = false;
            main.UpdateValues();
            // The dialog handler turns NED back on and closes, so the save below must include the
            // .ned file.
            settings.Shown += (sender, e) =>
            {
                settings.SaveToNED = true;
                settings.Close();
            };
            Menu("fileToolStripMenuItem").DropDownItems["newProjectToolStripMenuItem"].PerformClick();

            // One save writes net1.ned, net1.xml and omnetpp.ini; the ini takes the network name
            // and the toolbar end time of 25, written as "25s".
            Menu("fileToolStripMenuItem").DropDownItems["saveToolStripMenuItem"].PerformClick();

            Assert.Contains("network net1: KNXTest", File.ReadAllText(Path.Combine(folder, "net1.ned")));
            Assert.Contains("<knxnetrouter id=\"1\"", File.ReadAllText(Path.Combine(folder, "net1.xml")));
            string ini = File.ReadAllText(Path.Combine(folder, "omnetpp.ini"));
            Assert.Contains("network = net1", ini);
            Assert.Contains("sim-time-limit = 25s", ini);
            Assert.Equal("# kept", File.ReadAllText(Path.Combine(folder, "mchost1.mrt")));

            // With the routing file gone, the next save creates it afresh with content containing
            // routeend.
            File.Delete(Path.Combine(folder, "mchost1.mrt"));
            Menu("fileToolStripMenuItem").DropDownItems["saveToolStripMenuItem"].PerformClick();
            Assert.Contains("routeend.", File.ReadAllText(Path.Combine(folder, "mchost1.mrt")));
        }

        [Fact]
        public void SimulateSavesFirstAndStartsTheSimulatorInTheProjectFolder()
        {
            // Walks up from the test binary folder one directory at a time until it finds a folder
            // holding stubs, then puts stubs first on PATH so the simulator start resolves there.
            string stubs = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(stubs, "stubs")))
                stubs = Path.GetDirectoryName(stubs.TrimEnd(Path.DirectorySeparatorChar));
            Environment.SetEnvironmentVariable("PATH", Path.Combine(stubs, "stubs") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            string folder = NewProject();

            // No explicit save is pressed, so omnetpp.ini existing afterwards shows that the run
            // button saves first.
            Toolbar.Items["toolStripButtonRun"].PerformClick();

            Assert.True(File.Exists(Path.Combine(folder, "omnetpp.ini")));
            // Reads the started process from the window's private Inet field through reflection;
            // it must run in the project folder and exit within 10 s.
            Process simulator = (Process)typeof(MainWindow).GetField("Inet", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
            Assert.Equal(folder, simulator.StartInfo.WorkingDirectory);
            Assert.True(simulator.WaitForExit(10000));
        }

        [Fact]
        public void MinimisingTakesThePropertyWindowAlongAndClosingSavesTheSettings()
        {
            // The window writes the settings file when it closes, so its text is kept here and
            // written back in finally.
            string saved = File.ReadAllText(SettingsFile);
            try
            {
                Pick("AddKNXIPDeviceButton");
                Assert.True(ws.PropertyWindow.Visible);
                // OnResize is raised by hand after each state change; minimising hides the
                // property window and restoring shows it again.
                main.WindowState = FormWindowState.Minimized;
                Raise(main, "OnResize", EventArgs.Empty);
                Assert.False(ws.PropertyWindow.Visible);
                main.WindowState = FormWindowState.Normal;
                Raise(main, "OnResize", EventArgs.Empty);
                Assert.True(ws.PropertyWindow.Visible);

                // Closing the shown window must save the settings, with the end time written as
                // simulationTimeEnd.
                main.Show();
                settings.SimulationEndTime = "77";
                main.Close();
                Assert.Contains("<simulationTimeEnd>77</simulationTimeEnd>", File.ReadAllText(SettingsFile));
            }
            finally
            {
                File.WriteAllText(SettingsFile, saved);
            }
        }
    }
}
