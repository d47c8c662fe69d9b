/*
 * Exercises the property grid beside the canvas and the group address editor. Values are set
 * through the grid's own rows, found by label, and then read back from devices, templates and the
 * saved settings file. The editor is driven by EditorAnswer, which fills the editor's dialog and
 * returns a chosen result without showing it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using Xunit;

namespace SimulationSetup.Tests
{
    /// <summary>
    /// The property window and the group address editor.
    /// </summary>
    public class PropertyWindowTests : CanvasTest
    {
        /// <summary>
        /// The property window must hold exactly one PropertyGrid; Single throws otherwise.
        /// </summary>
        private PropertyGrid Grid
        {
            get { return ws.PropertyWindow.Controls.OfType<PropertyGrid>().Single(); }
        }

        /// <summary>
        /// Sets the value as the grid does when the user types it into the row.
        /// </summary>
        private void SetInGrid(string label, object value)
        {
            // Climbs from the selected row to the root, so the search covers every category and
            // nested property.
            GridItem root = Grid.SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            GridItem row = Rows(root).First(item => item.Label == label);
            object[] args = { value, null };
            // Calls the row's public SetValue through reflection with the value and a slot for a
            // message; a false result fails the test, with the message left in args[1].
            Assert.True((bool)row.GetType().GetMethod("SetValue").Invoke(row, args), (string)args[1]);
        }

        private static IEnumerable<GridItem> Rows(GridItem item)
        {
            // Depth-first, with each parent before its children.
            return new[] { item }.Concat(item.GridItems.Cast<GridItem>().SelectMany(Rows));
        }

        [Fact]
        public void AValueSetInTheGridReachesEverySelectedDevice()
        {
            Place("AddKNXIPDeviceButton", 100, 100);
            Place("AddKNXIPRouterButton", 200, 100);
            Place("AddKNXnetRouterButton", 300, 100);
            Release(0, 0, MouseButtons.Right);
            Key(Keys.Control | Keys.A);

            Assert.True(ws.PropertyWindow.Visible);
            // After Ctrl+A the grid shows all devices at once, in canvas order.
            Assert.Equal(ws.AllDevices, Grid.SelectedObjects);
            SetInGrid("BufferSize", 42);
            // A value set once in the shared grid row must reach each selected device.
            Assert.All(ws.AllDevices, d => Assert.Equal(42, ((KNXDevice)d).BufferSize));

            // Escape clears the selection, and with it the grid.
            Key(Keys.Escape);
            Assert.Empty(Grid.SelectedObjects);
        }

        [Fact]
        public void TheTemplateEditedInTheGridIsUsedForTheNextDeviceAndSaved()
        {
            string saved = File.ReadAllText(SettingsFile);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Before any click, picking the router tool shows the property window's router
                // template in the grid, so the edit below changes the template.
                Pick("AddKNXIPRouterButton");
                Assert.Equal(new object[] { ws.PropertyWindow.StandardR }, Grid.SelectedObjects);
                SetInGrid("HighWatermark", 3);
                // The router placed by this click must carry the template's HighWatermark of 3.
                Click(100, 100);
                Assert.Equal(3, ((KNXIPRouter)ws.AllDevices[0]).HighWatermark);

                // Saved on a system that writes numbers with a decimal comma, read as at start.
                ws.PropertyWindow.StandardN.KNXnetProcessingTime = 20.5f;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                settings.SaveSettings();
                XmlDocument doc = new XmlDocument();
                doc.Load(SettingsFile);
                // The integer is read back from its XML node; the float written under de-DE is
                // read by ReadFromXML into a fresh template and must come back as 20.5.
                Assert.Equal("3", doc.SelectSingleNode("/settings/knxSettings/knxIpRouter/highWatermark").InnerText);
                KNXIPnetRouter template = new KNXIPnetRouter();
                template.ReadFromXML(doc.SelectSingleNode("/settings/knxSettings/knxNetIpRouter"));
                Assert.Equal(20.5f, template.KNXnetProcessingTime);
            }
            finally
            {
                // The culture and the settings file are restored even when an assertion fails.
                Thread.CurrentThread.CurrentCulture = culture;
                File.WriteAllText(SettingsFile, saved);
            }
        }

        [Fact]
        public void TheGroupAddressEditorGivesTheTableOnOkAndLeavesItOnCancel()
        {
            KNXIPRouter router = (KNXIPRouter)Place("AddKNXIPRouterButton", 100, 100);
            // The editor is found through the property's descriptor, as the grid itself finds it.
            PropertyDescriptor table = TypeDescriptor.GetProperties(router)["GroupAddressTable2"];
            UITypeEditor editor = (UITypeEditor)table.GetEditor(typeof(UITypeEditor));
            Assert.Equal(UITypeEditorEditStyle.Modal, editor.GetEditStyle(null));

            // OK with "1/1/5", an empty line, a blank line and "1/2/3" must give only the two
            // addresses, in order.
            table.SetValue(router, editor.EditValue(null, new EditorAnswer(DialogResult.OK, "1/1/5", "", "  ", "1/2/3"), table.GetValue(router)));
            Assert.Equal(new[] { "1/1/5", "1/2/3" }, router.GroupAddressTable2);

            // Cancel leaves the table unchanged even though the dialog held another address.
            table.SetValue(router, editor.EditValue(null, new EditorAnswer(DialogResult.Cancel, "9/9/9"), table.GetValue(router)));
            Assert.Equal(new[] { "1/1/5", "1/2/3" }, router.GroupAddressTable2);
        }

        /// <summary>
        /// Answers the editor's dialog as a user would, without showing it.
        /// </summary>
        private class EditorAnswer : IServiceProvider, IWindowsFormsEditorService
        {
            /// <summary>
            /// The result ShowDialog hands back to the editor.
            /// </summary>
            private readonly DialogResult answer;
            private readonly string[] lines;

            public EditorAnswer(DialogResult answer, params string[] lines)
            {
                this.answer = answer;
                this.lines = lines;
            }

            /// <summary>
            /// Answers only for IWindowsFormsEditorService, and gives null for any other service.
            /// </summary>
            public object GetService(Type serviceType)
            {
                return serviceType == typeof(IWindowsFormsEditorService) ? this : null;
            }

            /// <summary>
            /// Puts the lines into the dialog's single TextBox as if they were typed, and returns
            /// the chosen result instead of showing the dialog; Single throws if the dialog has no
            /// TextBox or several.
            /// </summary>
            public DialogResult ShowDialog(Form dialog)
            {
                dialog.Controls.OfType<TextBox>().Single().Lines = lines;
                return answer;
            }

            /// <summary>
            /// Left empty: the editor tested here reports a modal style.
            /// </summary>
            public void DropDownControl(Control control) { }

            public void CloseDropDown() { }
        }
    }
}
