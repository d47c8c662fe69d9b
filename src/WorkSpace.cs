/*
 * Draws the devices list and turns mouse and key input into calls on it, keeping the state of the
 * current gesture in fields. The tool code picked from the toolbar decides what a left press does:
 * codes 1 to 4 place a device, 5 starts a connection, and 0 selects, moves or draws a band.
 * OnMouseDown records the press and the kind of gesture, OnMouseMove applies the step since the
 * previous event, and OnMouseUp finishes the gesture. Ctrl+C starts a copy mode in which moves
 * drag the copies and the next left press places them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace SimulationSetup
{
    /// <summary>
    /// The canvas on which the network is laid out. It holds the devices list, draws it and turns
    /// the mouse and the keys into the list's editing calls.
    /// </summary>
    public class WorkSpace : UserControl
    {
        #region Variables
        /// <summary>
        /// Device symbols by tool code: 1 KNX IP device, 2 KNX IP router, 3 KNXnet router,
        /// 4 switch.
        /// </summary>
        private static readonly Bitmap[] Symbols = { null, DrawDevice(), DrawRouter(), DrawNetRouter(), DrawSwitch() };
        /// <summary>
        /// Indexed by the same tool codes as Symbols; slot 0 is empty, and the connection tool, 5,
        /// gets the plain cross.
        /// </summary>
        private static readonly Cursor[] ToolCursors = { null, SymbolCursor(Symbols[1]), SymbolCursor(Symbols[2]),
            SymbolCursor(Symbols[3]), SymbolCursor(Symbols[4]), Cursors.Cross };
        private static Pen bandPen = new Pen(Color.DimGray) { DashStyle = DashStyle.Dash };

        private DevicesList allDevices;
        private PropertyForm propertyWindow;
        private uint numberOfDevices;
        /// <summary>
        /// The tool picked in the toolbar, by the codes of ChangeCursor; 0 is no tool.
        /// </summary>
        private int tool;
        /// <summary>
        /// Index of the device where a connection drag started, or -1 when none is pending.
        /// </summary>
        private int connectFrom = -1;
        /// <summary>
        /// Result of SelectDevices at the last plain left press; OnMouseMove and OnPaint read it to
        /// tell a band from a move.
        /// </summary>
        private int pressIndex;
        /// <summary>
        /// True from a plain left press until its release; while it is set, left drags select or
        /// move.
        /// </summary>
        private bool selecting;
        private bool moved;
        /// <summary>
        /// True while the copied devices follow the mouse; the next left press places them.
        /// </summary>
        private bool copying;
        private Point pressPoint;
        /// <summary>
        /// The mouse position of the last event. Moves take their deltas from it, and Ctrl+C uses
        /// it as the mouse position because key events carry none.
        /// </summary>
        private Point lastPoint;
        private Rectangle band;
        #endregion

        public WorkSpace()
        {
            // Double buffering keeps the full redraw that follows every drag step from flickering.
            DoubleBuffered = true;
            // Selectable lets Focus() in OnMouseDown take the keyboard, so OnKeyDown receives the
            // shortcuts.
            SetStyle(ControlStyles.Selectable, true);
            CreateDeviceList();
        }

        #region Properties
        public DevicesList AllDevices
        {
            get { return allDevices; }
        }

        public PropertyForm PropertyWindow
        {
            get { return propertyWindow; }
            set { propertyWindow = value; }
        }

        public uint NumberOfDevices
        {
            get { return numberOfDevices; }
            set { numberOfDevices = value; }
        }
        #endregion

        #region Symbols
        private static Bitmap Symbol(Brush fill, Pen border)
        {
            // Every symbol is 40 by 40 pixels, which is why a click is offset by 20 to center a
            // new device.
            Bitmap b = new Bitmap(40, 40);
            using (Graphics g = Graphics.FromImage(b))
            {
                // Inset, so the selection frame drawn around a device stands apart from it.
                g.FillRectangle(fill, 3, 3, 34, 34);
                g.DrawRectangle(border, 3, 3, 34, 34);
            }
            return b;
        }

        public static Bitmap DrawDevice()
        {
            return Symbol(Brushes.LightSkyBlue, Pens.Navy);
        }

        /// <summary>
        /// Light on the left for the black number, dark on the right for the yellow gate labels.
        /// </summary>
        public static Bitmap DrawRouter()
        {
            Bitmap b = Symbol(Brushes.DarkSlateBlue, Pens.Black);
            using (Graphics g = Graphics.FromImage(b))
                g.FillRectangle(Brushes.Lavender, 4, 4, 20, 33);
            return b;
        }

        public static Bitmap DrawNetRouter()
        {
            Bitmap b = Symbol(Brushes.PaleGreen, Pens.DarkGreen);
            using (Graphics g = Graphics.FromImage(b))
                g.FillRectangle(Brushes.DarkGreen, 4, 4, 33, 5);
            return b;
        }

        public static Bitmap DrawSwitch()
        {
            Bitmap b = Symbol(Brushes.Silver, Pens.DimGray);
            using (Graphics g = Graphics.FromImage(b))
            using (Pen arrow = new Pen(Color.Black, 2) { EndCap = LineCap.ArrowAnchor })
            {
                g.DrawLine(arrow, 8, 8, 32, 8);
                g.DrawLine(arrow, 32, 15, 8, 15);
            }
            return b;
        }

        public static Bitmap DrawRun()
        {
            Bitmap b = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(b))
                g.FillPolygon(Brushes.Green, new Point[] { new Point(3, 2), new Point(14, 8), new Point(3, 14) });
            return b;
        }

        /// <summary>
        /// A cursor showing the symbol, hot spot in its middle, read from the bytes of a .cur
        /// file: a 32 bit image, bottom row first, and an empty AND mask.
        /// </summary>
        private static Cursor SymbolCursor(Bitmap symbol)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            // Each mask row is padded to whole 32-bit words: a 40-pixel row needs two words, or 8
            // bytes, so 40 rows make 320 bytes.
            int maskSize = (symbol.Width + 31) / 32 * 4 * symbol.Height;
            // Image plus mask: 40 × 40 × 4 = 6400 bytes of color and 320 bytes of mask, 6720 in
            // all.
            int size = symbol.Width * symbol.Height * 4 + maskSize;
            w.Write((short)0); w.Write((short)2); w.Write((short)1);
            w.Write((byte)symbol.Width); w.Write((byte)symbol.Height); w.Write((short)0);
            w.Write((short)(symbol.Width / 2)); w.Write((short)(symbol.Height / 2));
            w.Write(40 + size); w.Write(22);
            // The height is written doubled because the image block holds the color rows followed
            // by the mask rows, as the bitmap header of an icon or cursor requires.
            w.Write(40); w.Write(symbol.Width); w.Write(symbol.Height * 2); w.Write((short)1); w.Write((short)32);
            w.Write(0); w.Write(size); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
            // Rows go bottom to top. Each pixel is written as its ARGB int, which in little-endian
            // order gives the blue, green, red and alpha bytes of a 32-bit bitmap.
            for (int y = symbol.Height - 1; y >= 0; y--)
                for (int x = 0; x < symbol.Width; x++)
                    w.Write(symbol.GetPixel(x, y).ToArgb());
            w.Write(new byte[maskSize]);
            stream.Position = 0;
            return new Cursor(stream);
        }
        #endregion

        #region Tools
        /// <summary>
        /// A new empty list; the canvas follows its selection.
        /// </summary>
        public void CreateDeviceList()
        {
            allDevices = new DevicesList();
            allDevices.SelectionSetChanged += new SelectionSetChangedEventHandler(AllDevices_SelectionSetChanged);
        }

        /// <summary>
        /// Picks a tool: 1 KNX IP device, 2 KNX IP router, 3 KNXnet router, 4 switch,
        /// 5 connection. The device tools show their default template in the property window.
        /// </summary>
        public void ChangeCursor(int tool)
        {
            Cursor = ToolCursors[tool];
            this.tool = tool;
            // Tools 4 and 5 show no template, so the property window keeps what it showed.
            if (tool == 1)
                PropertyWindow.SetSelectedObjects(new object[] { PropertyWindow.StandardD });
            else if (tool == 2)
                PropertyWindow.SetSelectedObjects(new object[] { PropertyWindow.StandardR });
            else if (tool == 3)
                PropertyWindow.SetSelectedObjects(new object[] { PropertyWindow.StandardN });
        }

        /// <summary>
        /// The cursor going back to the default, here or from the toolbar, drops the tool.
        /// </summary>
        protected override void OnCursorChanged(EventArgs e)
        {
            base.OnCursorChanged(e);
            // A right release sets this cursor in OnMouseUp, which is how a right click ends
            // placing or connecting.
            if (Cursor == Cursors.Default)
                tool = 0;
        }

        private void AllDevices_SelectionSetChanged(object sender, SelectionSetChangedEventArgs e)
        {
            if (PropertyWindow != null)
                PropertyWindow.SetSelectedObjects(AllDevices.GetSelectedDevices.ToArray());
        }
        #endregion

        #region Mouse
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Focus moves the keys here, so shortcuts work after clicking the canvas.
            Focus();
            // Both points are taken for any button, so a middle drag also measures from its press.
            pressPoint = lastPoint = e.Location;
            if (e.Button != MouseButtons.Left)
                return;

            // While copying, a left press places the copies and clears the selection; copy mode
            // ends, so the next press is handled normally.
            if (copying)
            {
                AllDevices.AddBufferedDevices();
                AllDevices.AbortCopyingDevices();
                AllDevices.ClearSelectionSet();
                copying = false;
            }
            else if (tool >= 1 && tool <= 4)
            {
                // The click is the middle of the new symbol.
                AllDevices.AddDevice(Symbols[tool], e.X - 20, e.Y - 20, tool, NumberOfDevices);
            }
            else if (tool == 5)
            {
                connectFrom = AllDevices.IsDevice(e.X, e.Y);
            }
            else
            {
                // A plain band starts a new selection, so it takes the devices selected before.
                if ((ModifierKeys & (Keys.Shift | Keys.Control)) == 0 && AllDevices.IsDevice(e.X, e.Y) == -1)
                    AllDevices.ClearSelectionSet();
                // -1: nothing hit, so dragging draws a band; else dragging moves devices.
                pressIndex = AllDevices.SelectDevices(e.Location, 0, 0);
                selecting = true;
                moved = false;
                band = Rectangle.Empty;
            }
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Deltas are taken from the last event, so each call moves only by the step since
            // then. A press at (100, 100) followed by moves to (115, 105) and (130, 110) moves the
            // selection twice by (15, 5), which is (30, 10) in all.
            int dx = e.X - lastPoint.X;
            int dy = e.Y - lastPoint.Y;
            lastPoint = e.Location;

            // Copy mode takes every move whatever the button; otherwise a middle drag moves all
            // devices, selected or not.
            if (copying)
                AllDevices.DragBuffer(dx, dy);
            else if (e.Button == MouseButtons.Middle)
                AllDevices.Drag(dx, dy);
            else if (e.Button == MouseButtons.Left && selecting)
            {
                if (pressIndex == -1)
                {
                    // Min and max let the drag go in any direction: dragging from (250, 150) to
                    // (50, 50) gives a band at (50, 50) of 200 by 100.
                    band = Rectangle.FromLTRB(Math.Min(pressPoint.X, e.X), Math.Min(pressPoint.Y, e.Y),
                        Math.Max(pressPoint.X, e.X), Math.Max(pressPoint.Y, e.Y));
                    // A band of no size would be taken as a click.
                    if (band.Width > 0 || band.Height > 0)
                        AllDevices.SelectDevices(band.Location, band.Width, band.Height);
                }
                else
                {
                    // moved records that this gesture moved devices; OnMouseUp reads it together
                    // with pressIndex.
                    AllDevices.DragSelected(dx, dy);
                    moved = true;
                }
            }
            else
                return;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right)
            {
                // Going back to the default cursor drops the tool through OnCursorChanged.
                Cursor = Cursors.Default;
            }
            else if (e.Button == MouseButtons.Left)
            {
                if (tool == 5 && connectFrom >= 0)
                {
                    // A line is tried only when the release lands on a different device. A release
                    // on empty canvas or on the start device makes none, and connectFrom is reset
                    // either way.
                    int connectTo = AllDevices.IsDevice(e.X, e.Y);
                    if (connectTo >= 0 && connectTo != connectFrom)
                        AllDevices.AddConnectionLine(connectFrom, connectTo, pressPoint, e.Location);
                    connectFrom = -1;
                }
                else if (selecting)
                {
                    if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                        AllDevices.AddBufferedSelectionSet();
                    else if (!(moved && pressIndex == -2))
                        AllDevices.ChangeSelectionState(e.X, e.Y, (ModifierKeys & Keys.Control) == Keys.Control);
                    selecting = false;
                }
            }
            Invalidate();
        }
        #endregion

        #region Keys
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            switch (e.KeyCode)
            {
                case Keys.Delete:
                    // Shift+Delete removes only the lines of the selected devices and keeps the
                    // devices, while plain Delete removes the selection.
                    if (e.Shift)
                        AllDevices.DeleteAllConnectionsOfSelectedDevices();
                    else
                        AllDevices.DeleteSelectionSet();
                    break;
                case Keys.A:
                    if (e.Control)
                        AllDevices.SelectAllDevices();
                    break;
                case Keys.C:
                    if (e.Control && AllDevices.GetSelectedDevices.Count > 0)
                    {
                        // The copy of the selected device nearest to the mouse comes under it.
                        Point anchor = AllDevices.InsertPointOfNearestSelectedDevice(lastPoint.X, lastPoint.Y);
                        AllDevices.Copying();
                        // The shift is the mouse point minus the anchor: a mouse at (400, 400) and
                        // an anchor at (380, 380) move the copies by (20, 20).
                        AllDevices.DragBuffer(lastPoint.X - anchor.X, lastPoint.Y - anchor.Y);
                        copying = true;
                    }
                    break;
                case Keys.Escape:
                    // Escape first leaves copy mode; only outside that mode does it clear the
                    // selection.
                    if (copying)
                    {
                        AllDevices.AbortCopyingDevices();
                        copying = false;
                    }
                    else
                        AllDevices.ClearSelectionSet();
                    break;
                case Keys.H:
                    // H and V need a selection, whereas F flips connections whether or not
                    // anything is selected.
                    if (AllDevices.GetSelectedDevices.Count > 0)
                        AllDevices.alignItems(Alignment.Horizontal);
                    break;
                case Keys.V:
                    if (AllDevices.GetSelectedDevices.Count > 0)
                        AllDevices.alignItems(Alignment.Vertical);
                    break;
                case Keys.F:
                    AllDevices.FlipConnections();
                    break;
                default:
                    return;
            }
            Invalidate();
        }
        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            AllDevices.Draw(e.Graphics);
            if (selecting && pressIndex == -1)
                e.Graphics.DrawRectangle(bandPen, band);
        }
    }
}
