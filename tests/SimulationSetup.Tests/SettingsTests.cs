/*
 * Shows the settings dialog without blocking and checks its warning label, its folder prompt text
 * and its project name rules.
 */
using System.Windows.Forms;
using Xunit;

namespace SimulationSetup.Tests
{
    /// <summary>
    /// The settings dialog, shown without waiting on it.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void SettingsWarnWhenNothingIsSavedAndTakeOnlyValidProjectNames()
        {
            using (SettingsForm form = new SettingsForm())
            {
                form.SimulationEndTime = "20";
                form.Show();
                Control warning = form.Controls.Find("label1", true)[0];
                TextBox name = (TextBox)form.Controls.Find("textBox1", true)[0];
                Button setName = (Button)form.Controls.Find("buttonName", true)[0];

                // FolderDescription lists the file kinds of the enabled save options; with all
                // three off the list is empty, leaving two spaces, and the warning label appears.
                form.SaveToXML = false;
                Assert.Equal("Select Project folder\nProject files (*.ned, omnetpp.ini) will be saved here", form.FolderDescription());
                form.SaveToNED = false;
                Assert.False(warning.Visible);
                form.SaveToINI = false;
                Assert.True(warning.Visible);
                Assert.Equal("Select Project folder\nProject files  will be saved here", form.FolderDescription());

                form.tabControl1.SelectedIndex = 1;
                // A name that starts with a digit or holds a space disables the button; letters,
                // underscore, hyphen, dot and digits after the start are accepted.
                name.Text = "1net";
                Assert.False(setName.Enabled);
                name.Text = "net 1";
                Assert.False(setName.Enabled);
                name.Text = "_net-1.a";
                Assert.True(setName.Enabled);
                setName.PerformClick();
                Assert.Equal("_net-1.a", form.ProjectName);
                // A name alone is not enough: ProjectIsSet turns true only once a folder is
                // assigned as well.
                Assert.False(form.ProjectIsSet);
                form.ProjectFolder = "/tmp";
                Assert.True(form.ProjectIsSet);
            }
        }
    }
}
