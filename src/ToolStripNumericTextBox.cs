using System.Windows.Forms;

namespace SimulationSetup
{
    /// <summary>
    ///     this class is useful for creating textfields with only numbers as input
    /// </summary>
    class ToolStripNumericTextBox : ToolStripTextBox
    {
        /// <summary>
        ///     adds the keyhook which only permits numbers as input
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Only allow digits
            if ((keyData >= Keys.D0 && keyData <= Keys.D9) || 
                (keyData >= Keys.NumPad0 && keyData <= Keys.NumPad9) ||
                keyData == Keys.Delete || 
                keyData == Keys.Back ||
                keyData == (Keys.C | Keys.Control) || 
                keyData == (Keys.V | Keys.Control) ||
                keyData == (Keys.A | Keys.Control))
            {
                // Returning false lets the key go on to the text box: digits 0 to 9 on the main
                // row and on the keypad, Delete, Backspace, and Ctrl+C, Ctrl+V and Ctrl+A.
                return false;
            }
            // Returning true marks every other key as handled, so it never reaches the text box.
            return true;
        }

        /// <summary>
        ///     Mono hands typed characters to KeyPress only, so they go through the same key check.
        ///     '`' has the key code of keypad 0, so it is refused here.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            e.Handled = e.KeyChar == '`' || ProcessDialogKey((Keys)char.ToUpper(e.KeyChar));
            base.OnKeyPress(e);
        }
    }
}
