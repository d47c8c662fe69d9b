/*
 * Base class for the canvas tests. Each test gets a newly built main window, its single WorkSpace
 * and its non-public settings form, and disposes the three forms afterwards. Input reaches the
 * canvas by calling its protected handlers through reflection with made-up event arguments, so no
 * window has to be shown or focused. The assembly attribute runs the tests one at a time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using MainWindow = SimulationSetup.SimulationSetup;

[assembly: Xunit.v3.Parallelization(Mode = Xunit.Sdk.ParallelMode.None)]

namespace SimulationSetup.Tests
{
    /// <summary>
    /// Opens the real main window for each test and drives its canvas through the canvas's own
    /// mouse and key handlers.
    /// </summary>
    public abstract class CanvasTest : IDisposable
    {
        protected readonly MainWindow main;
        protected readonly WorkSpace ws;
        protected readonly SettingsForm settings;

        protected CanvasTest()
        {
            // Without this file the main window would wait on a message box.
            Assert.True(File.Exists(SettingsFile), SettingsFile);
            main = new MainWindow();
            ws = main.Controls.OfType<WorkSpace>().Single();
            // Read from a non-public field so that Dispose can release it.
            settings = (SettingsForm)typeof(MainWindow).GetField("settingsForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
        }

        public void Dispose()
        {
            ws.PropertyWindow.Dispose();
            settings.Dispose();
            main.Dispose();
        }

        protected static string SettingsFile
        {
            get { return Path.Combine(Application.StartupPath, "SimulationSetupSettings.xml"); }
        }

        protected ToolStrip Toolbar
        {
            // MenuStrip derives from ToolStrip, so it is excluded to leave the one toolbar.
            get { return main.Controls.OfType<ToolStrip>().Single(t => !(t is MenuStrip)); }
        }

        protected static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        protected void Pick(string button)
        {
            Toolbar.Items[button].PerformClick();
        }

        /// <summary>
        /// Picks the tool and clicks each point, the middle of a new device.
        /// </summary>
        protected Device Place(string button, int x, int y)
        {
            Pick(button);
            Click(x, y);
            // The new device is expected at the end of the list.
            return ws.AllDevices.Last();
        }

        protected void Connect(Point from, Point to)
        {
            Pick("toolStripButton1_Connection");
            Drag(from.X, from.Y, to.X, to.Y);
            // The left drag makes the line. The right release then sets the default cursor, which
            // drops the tool so that later clicks select again.
            Release(to.X, to.Y, MouseButtons.Right);
        }

        protected void Press(int x, int y, MouseButtons button = MouseButtons.Left)
        {
            Raise(ws, "OnMouseDown", new MouseEventArgs(button, 1, x, y, 0));
        }

        /// <summary>
        /// With no button, a move only updates the canvas's last mouse point or, while copying,
        /// drags the copies.
        /// </summary>
        protected void Move(int x, int y, MouseButtons button = MouseButtons.None)
        {
            Raise(ws, "OnMouseMove", new MouseEventArgs(button, 0, x, y, 0));
        }

        protected void Release(int x, int y, MouseButtons button = MouseButtons.Left)
        {
            Raise(ws, "OnMouseUp", new MouseEventArgs(button, 1, x, y, 0));
        }

        protected void Click(int x, int y)
        {
            Press(x, y);
            Release(x, y);
        }

        protected void Drag(int x1, int y1, int x2, int y2, MouseButtons button = MouseButtons.Left)
        {
            Press(x1, y1, button);
            // The halfway move makes the canvas apply the drag in two steps, whose sum is the full
            // distance.
            Move((x1 + x2) / 2, (y1 + y2) / 2, button);
            Move(x2, y2, button);
            Release(x2, y2, button);
        }

        protected void Key(Keys keys)
        {
            Raise(ws, "OnKeyDown", new KeyEventArgs(keys));
        }

        protected static object Raise(object target, string method, params object[] args)
        {
            // Non-public members are included because the On handlers are protected.
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance,
                null, args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);
        }
    }
}
