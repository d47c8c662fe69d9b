using System.Drawing;
using System.Windows.Forms;

namespace SimulationSetup
{
    /// <summary>
    /// Tool window beside the main window: a property grid showing the selected devices, or the
    /// default template of the device tool that was picked.
    /// </summary>
    public class PropertyForm : Form
    {
        private WorkSpace workSpace;
        private PropertyGrid propertyGrid1;
        private KNXIPDevice _StandardD;
        private KNXIPRouter _StandardR;
        private KNXIPnetRouter _StandardN;
        private bool hiddenByMinimize;

        public PropertyForm(WorkSpace workSpace)
        {
            this.workSpace = workSpace;
            propertyGrid1 = new PropertyGrid();
            SuspendLayout();
            propertyGrid1.Dock = DockStyle.Fill;
            propertyGrid1.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGrid1_PropertyValueChanged);
            Controls.Add(propertyGrid1);
            ClientSize = new Size(260, 500);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.Manual;
            Text = "Properties";
            ResumeLayout(false);
        }

        public KNXIPDevice StandardD
        {
            get { return _StandardD; }
            set { _StandardD = value; }
        }

        public KNXIPRouter StandardR
        {
            get { return _StandardR; }
            set { _StandardR = value; }
        }

        public KNXIPnetRouter StandardN
        {
            get { return _StandardN; }
            set { _StandardN = value; }
        }

        /// <summary>
        /// Shows the items in the grid, which merges the properties they have in common. The
        /// window comes up beside the main window when it is handed something while hidden.
        /// </summary>
        public void SetSelectedObjects(object[] items)
        {
            propertyGrid1.SelectedObjects = items;
            if (items.Length > 0 && !Visible)
            {
                Form main = workSpace.FindForm();
                if (main != null)
                    Location = new Point(main.Right, main.Top);
                Show();
            }
        }

        /// <summary>
        /// Goes out of sight with the minimised main window; a tool window is hidden, since not
        /// every window manager minimises one.
        /// </summary>
        public void Minimize()
        {
            if (Visible)
            {
                hiddenByMinimize = true;
                Hide();
            }
        }

        /// <summary>
        /// Comes back with the main window if Minimize hid it.
        /// </summary>
        public void Restore()
        {
            if (hiddenByMinimize)
            {
                hiddenByMinimize = false;
                Show();
            }
        }

        private void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            workSpace.Invalidate();
        }

        /// <summary>
        /// Closing by the user only hides the window, so it can come back.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
