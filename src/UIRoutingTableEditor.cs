/*
 * A property grid editor for a list of strings. It opens a modal dialog with a multiline text box
 * filled from the current List<string>, and on OK it returns a new list built from the box's
 * lines. Cancel, or a host without the Windows Forms editor service, gives back the value it was
 * handed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SimulationSetup
{
    /// <summary>
    /// Edits a group address table in a small dialog, one address a line.
    /// </summary>
    public class UIRoutingTableEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the property grid show a button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// OK gives a new list of the lines that are not empty; Cancel leaves the value as it was.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without this service no dialog can be shown, so the value comes back unchanged.
            IWindowsFormsEditorService editorService = provider == null ? null :
                (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (editorService == null)
                return value;

            using (Form dialog = new Form())
            {
                TextBox addresses = new TextBox();
                addresses.Multiline = true;
                addresses.ScrollBars = ScrollBars.Vertical;
                addresses.AcceptsReturn = true;
                addresses.Dock = DockStyle.Fill;
                // A value that is not a List<string>, such as null, leaves the box empty, and OK
                // then still returns a new list.
                List<string> table = value as List<string>;
                if (table != null)
                    addresses.Lines = table.ToArray();

                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.Location = new Point(60, 5);
                Button cancel = new Button();
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.Location = new Point(140, 5);
                Panel buttons = new Panel();
                buttons.Dock = DockStyle.Bottom;
                buttons.Height = 34;
                buttons.Controls.Add(ok);
                buttons.Controls.Add(cancel);

                dialog.Text = "Group addresses";
                dialog.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                dialog.ClientSize = new Size(220, 240);
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.Controls.Add(addresses);
                // The panel is added after the text box, so it docks to the bottom first and the
                // fill takes only the space that is left.
                dialog.Controls.Add(buttons);
                // Since the box accepts Return, Enter adds a line there instead of pressing OK,
                // while Escape still cancels.
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;

                if (editorService.ShowDialog(dialog) != DialogResult.OK)
                    return value;

                List<string> result = new List<string>();
                foreach (string line in addresses.Lines)
                {
                    // Blank and whitespace-only lines are dropped, but kept lines are not trimmed:
                    // " 1/1/1 " stays with its spaces.
                    if (line.Trim().Length > 0)
                        result.Add(line);
                }
                return result;
            }
        }
    }
}
