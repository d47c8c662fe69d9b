/*
 * Holds the editor's network model as a list of devices, plus the connections between them, the
 * selection state and the copy buffers. The editor uses it to draw everything onto a Graphics, to
 * pick devices and lines under the mouse or inside a rubber band, to copy, paste, drag, align and
 * delete, and to create links through AddConnectionLine. The same model is exported to routing,
 * XML, NED and INI text, and read back from NED first (devices, positions, links), then XML (group
 * address tables) and INI (parameters). XML and INI find devices by the _tempID that readNED
 * assigns. DeviceIndexBufferList carries the indices picked by SelectDevices into
 * ChangeSelectionState, AddBufferedSelectionSet, DragSelected and FlipConnections, so those calls
 * must follow a pick on an unchanged list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using SimulationSetup;
using System.Linq;

namespace SimulationSetup
{
    /// <summary>
    /// Inherits List&lt;Device&gt;, so a device's index in this list is its identity for hit tests
    /// and buffers; removing, inserting or reordering devices shifts every stored index.
    /// </summary>
    [Serializable]
    public class DevicesList : List<Device>
    {
        public DevicesList()
        {
            // Every buffer is created here, so no method below needs to check for null lists.
            DeviceBufferList = new List<Device>();
            DeviceIndexBufferList = new List<int>();
            ConnectionList = new List<Connection>();
            ConnectionBufferList = new List<Connection>();
            TempConnectionBufferList = new List<Connection>();
            BufferList = new List<Connection>();
            SelectedDevices = new List<Device>();
            MulticastGroupIDs = new List<long>();
            // The pens and the font are static but are assigned again in every constructor call,
            // so all instances share whichever set was created last.
            FontConnectionID = new Font("Verdana", 14, FontStyle.Regular, GraphicsUnit.Pixel);
            myPen = new Pen(SystemBrushes.ControlDarkDark);
            linePen = new Pen(Color.Black, 2);
            linePenSelection = new Pen(SystemBrushes.ControlDarkDark);
            // This wide dashed pen is drawn under the 2-pixel black line, so a highlighted
            // connection shows as a black line inside a dashed outline.
            linePenSelection.DashStyle = DashStyle.Dash;
            linePenSelection.Width = 4;
            // Every new list calls Device.ResetIdCounter, and ClearSelectionSet calls it again
            // once the list is empty.
            Device.ResetIdCounter();
        }

        public event SelectionSetChangedEventHandler SelectionSetChanged;

        /// <summary>
        /// Called by the SelectionSetCount setter, so every assignment fires one event, including
        /// each += and -= in ChangeSelectionState.
        /// </summary>
        protected virtual void OnSelectionSetChanged(SelectionSetChangedEventArgs e)
        {
            SelectionSetChanged(this, e);
        }

        /// <summary>
        /// Group numbers assigned by SetMulticastGroups in increasing order from 1; writeToXML
        /// turns each one into a line element.
        /// </summary>
        private List<long> MulticastGroupIDs;

        /// <summary>
        /// Kept in step with the devices' Selected flags by the selection methods; alignItems works
        /// only on this list.
        /// </summary>
        private List<Device> SelectedDevices;
        /// <summary>
        /// Template devices whose settings and group tables AddDevice copies into new devices of
        /// the same kind; each must be set before a device of that kind is added.
        /// </summary>
        private KNXIPDevice _StandardD;

        public KNXIPDevice StandardD
        {
            get { return _StandardD; }
            set { _StandardD = value; }
        }
        private KNXIPRouter _StandardR;

        public KNXIPRouter StandardR
        {
            get { return _StandardR; }
            set { _StandardR = value; }
        }
        private KNXIPnetRouter _StandardN;

        public KNXIPnetRouter StandardN
        {
            get { return _StandardN; }
            set { _StandardN = value; }
        }

        /// <summary>
        /// Clones of the selected devices made by Copying; DragBuffer moves them and
        /// AddBufferedDevices pastes fresh copies of them.
        /// </summary>
        private List<Device> DeviceBufferList;
        /// <summary>
        /// All committed connections; Draw, SelectConnections and the exporters read only this
        /// list.
        /// </summary>
        private List<Connection> ConnectionList;
        /// <summary>
        /// Connections among the copied devices, filled by Copying and recreated between the pasted
        /// copies by AddBufferedDevices.
        /// </summary>
        private List<Connection> ConnectionBufferList;
        /// <summary>
        /// Connections whose TempSelected flag is set after a rubber-band pick; Draw highlights
        /// them, and AddBufferedSelectionSet turns them into real selections.
        /// </summary>
        private List<Connection> TempConnectionBufferList;

        /// <summary>
        /// Scratch list of every connection that touches a buffered device, before it is filtered
        /// by TempSelected.
        /// </summary>
        private List<Connection> BufferList;

        /// <summary>
        /// Indices into this list of the devices picked by the last SelectDevices call; they are
        /// only valid until the list changes.
        /// </summary>
        private List<int> DeviceIndexBufferList;

        private int selectionSetCount;
        private static Pen myPen;
        private static Pen linePenSelection;
        private static Pen linePen;
        private static Font FontConnectionID;
        /// <summary>
        /// Digit characters for findNumber; only readINI fills this, so findNumber depends on
        /// readINI having run first.
        /// </summary>
        private char[] _numbers;

        /// <summary>
        /// Assigning this raises SelectionSetChanged with the new value, even when the value is
        /// unchanged.
        /// </summary>
        public int SelectionSetCount
        {
            get
            {
                return selectionSetCount;
            }
            set
            {
                selectionSetCount = value;
                OnSelectionSetChanged(new SelectionSetChangedEventArgs(selectionSetCount));
            }
        }
        /// <summary>
        /// The getter returns the live list itself, so callers that change it change the selection
        /// set.
        /// </summary>
        public List<Device> GetSelectedDevices
        {
            get
            {
                return SelectedDevices;
            }
            set
            {
                SelectedDevices = value;
            }
        }

        /// <summary>
        /// Builds a device of the given type at (x, y). The three IP types copy their template's
        /// settings and group addresses, a switch is created bare, and any other type adds nothing.
        /// </summary>
        public void AddDevice(Bitmap pic, int x, int y, int type, uint numberOfDevices)
        {
            if (type == Device.Type_KNXIPdevice)
            {
                KNXIPDevice deviceToAdd = new KNXIPDevice(new Point(x, y));
                // The position is assigned after Equalize, so the drop point is the final value
                // whatever Equalize copied.
                deviceToAdd.Equalize(StandardD);
                deviceToAdd.PositionX = x;
                deviceToAdd.PositionY = y;
                // The new device's table is emptied and then filled with the template's entries,
                // so it starts with exactly the template's group addresses.
                deviceToAdd.GroupAddressTable.Clear();
                deviceToAdd.GroupAddressTable.AddRange(StandardD.GroupAddressTable);
                this.Add(deviceToAdd);
            }
            else if (type == Device.Type_KNXIPRouter)
            {
                KNXIPRouter deviceToAdd = new KNXIPRouter(new Point(x, y));
                deviceToAdd.Equalize(StandardR);
                deviceToAdd.PositionX = x;
                deviceToAdd.PositionY = y;
                deviceToAdd.GroupAddressTable.Clear();
                deviceToAdd.GroupAddressTable.AddRange(StandardR.GroupAddressTable);
                // Routers have two group tables, one per gate, and both are copied from the router
                // template.
                deviceToAdd.GroupAddressTable2.Clear();
                deviceToAdd.GroupAddressTable2.AddRange(StandardR.GroupAddressTable2);
                this.Add(deviceToAdd);
            }
            else if (type == Device.Type_KNXIPnetRouter)
            {
                KNXIPnetRouter deviceToAdd = new KNXIPnetRouter(new Point(x, y));
                deviceToAdd.Equalize(StandardN);
                deviceToAdd.PositionX = x;
                deviceToAdd.PositionY = y;
                deviceToAdd.GroupAddressTable.Clear();
                deviceToAdd.GroupAddressTable.AddRange(StandardN.GroupAddressTable);
                this.Add(deviceToAdd);
            }
            else if (type == Device.Type_SWITCH)
            {
                // Switches take no template and keep only the position given to their constructor.
                Switch deviceToAdd = new Switch(new Point(x, y));
                this.Add(deviceToAdd);
            }
        }

        /// <summary>
        /// Paints in layers: connections first so device icons cover the line ends, then unselected
        /// devices, then selected ones with a square outline of side Width, then the pasted-clone
        /// preview, and last the devices picked but not yet committed.
        /// </summary>
        public void Draw(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;

            foreach (Connection item in ConnectionList)
            {
                // A selected connection gets the dashed underlay; the black line is drawn for
                // every connection.
                if (item.Selected)
                    g.DrawLine(linePenSelection, item.D1.GetConnectionPoint(item), item.D2.GetConnectionPoint(item));
                g.DrawLine(linePen, item.D1.GetConnectionPoint(item), item.D2.GetConnectionPoint(item));
            }

            // Rubber-band and copy-buffer connections are always drawn highlighted.
            foreach (Connection item in TempConnectionBufferList)
            {
                g.DrawLine(linePenSelection, item.D1.GetConnectionPoint(item), item.D2.GetConnectionPoint(item));
                g.DrawLine(linePen, item.D1.GetConnectionPoint(item), item.D2.GetConnectionPoint(item));
            }

            foreach (Connection item in ConnectionBufferList)
            {
                g.DrawLine(linePenSelection, item.D1.GetConnectionPoint(item), item.D2.GetConnectionPoint(item));
                g.DrawLine(linePen, item.D1.GetConnectionPoint(item), item.D2.GetConnectionPoint(item));
            }

            // Unselected devices are drawn before selected ones, so a selected device stays on top
            // where icons overlap.
            foreach (Device item in this)
            {
                if (!item.Selected)
                    item.Draw(g);
            }

            foreach (Device item in this)
            {
                if (item.Selected)
                {
                    item.Draw(g);
                    g.DrawRectangle(myPen, item.PositionX, item.PositionY, item.Width, item.Width);
                }
            }

            // Buffer clones are drawn only if their Selected flag is set, and with the same
            // outline as selected devices.
            foreach (Device item in DeviceBufferList)
            {
                if (item.Selected)
                {
                    item.Draw(g);
                    g.DrawRectangle(myPen, item.PositionX, item.PositionY, item.Width, item.Width);
                }
            }

            // Devices picked by SelectDevices are drawn again with an outline, so a pending pick
            // looks selected before ChangeSelectionState commits it.
            foreach (int i in DeviceIndexBufferList)
            {
                this[i].Draw(g);
                g.DrawRectangle(myPen, this[i].PositionX, this[i].PositionY, this[i].Width, this[i].Width);
            }
        }

        /// <summary>
        /// Marks every device selected and rebuilds SelectedDevices from scratch, so it never holds
        /// duplicates.
        /// </summary>
        public void SelectAllDevices()
        {
            SelectedDevices.Clear();
            foreach (Device item in this)
            {
                item.Selected = true;
                SelectedDevices.Add(item);
            }
            SelectionSetCount = this.Count;
        }

        /// <summary>
        /// Hit-tests a 40x40 box whose top-left corner is the device Position and keeps the hit
        /// closest to that corner. For example, with devices at (100,100) and (120,100) and a click
        /// at (130,110), both boxes match, the distances are 31.6 and 14.1, and the second device
        /// wins.
        /// </summary>
        public int InSelectionSet(int x, int y)
        {
            int index = -1;
            double smallestval = Double.MaxValue;
            double dist = 0;

            // Scans from the end with a strict less-than, so on equal distance the higher index is
            // kept.
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (x >= this[i].Position.X)
                    if (x <= this[i].Position.X + 40)
                        if (y >= this[i].Position.Y)
                            if (y <= this[i].Position.Y + 40)
                            {
                                Point p = this[i].Position;
                                dist = Math.Sqrt(Math.Pow(p.X - x, 2) + Math.Pow(this[i].Position.Y - y, 2));
                                if(dist < smallestval)
                                {
                                    smallestval = dist;
                                    index = i;
                                }
                            }
            }

            // Returns -1 for empty space, the index for a selected device, and -2 for an
            // unselected one.
            if (index == -1)
                return -1;
            
            if (this[index].Selected)
                return index;
            
            return -2;
        }
        /// <summary>
        /// With zero width and height this is a click pick: it buffers the nearest device by the
        /// same 40x40 rule as InSelectionSet, returns -2 if that device was already selected or its
        /// index if not, and falls back to toggling a connection when nothing is hit. Otherwise it
        /// buffers every unselected device whose MidPoint lies in the rectangle and always returns
        /// -2.
        /// </summary>
        public int SelectDevices(Point p1, int width, int height)
        {
            int index = -1;
            double smallestval = Double.MaxValue;
            double dist = 0;
            int i;

            // Each call replaces the previous pick.
            DeviceIndexBufferList.Clear();

            if (width == 0 && height == 0)
            {
                for (i = this.Count - 1; i >= 0; i--)
                {
                    if (p1.X >= this[i].Position.X)
                        if (p1.X <= this[i].Position.X + 40)
                            if (p1.Y >= this[i].Position.Y)
                                if (p1.Y <= this[i].Position.Y + 40)
                                {
                                    dist = Math.Sqrt(Math.Pow(this[i].Position.X - p1.X, 2) + Math.Pow(this[i].Position.Y - p1.Y, 2));
                                    if (dist < smallestval)
                                    {
                                        smallestval = dist;
                                        index = i;
                                    }
                                }
                }

                // Nothing was hit, so the click is passed to SelectConnections, which may toggle
                // the nearest line.
                if (index == -1)
                {
                    SelectConnections(p1, width, height);
                    return -1;
                }

                // Both outcomes buffer the index; only the return value tells the caller whether
                // the device was already selected.
                if (this[index].Selected)
                {
                    DeviceIndexBufferList.Add(index);
                    return -2;
                }
                DeviceIndexBufferList.Add(index);
                return index;
            }

            // The bounds are inclusive and assume a positive width and height; with a negative
            // size no midpoint can satisfy both tests.
            for (i = 0; i < this.Count; i++)
            {
                if (this[i].MidPoint.X >= p1.X)
                    if (this[i].MidPoint.X <= p1.X + width)
                        if (this[i].MidPoint.Y >= p1.Y)
                            if (this[i].MidPoint.Y <= p1.Y + height)
                                if (!this[i].Selected)
                                    DeviceIndexBufferList.Add(i);
            }

            BufferList.Clear();
            TempConnectionBufferList.Clear();

            // TempSelect is called once for each buffered endpoint, so a connection between two
            // buffered devices is visited twice and appears twice in BufferList.
            foreach (int item in DeviceIndexBufferList)
            {
                foreach(Connection connection in this[item].ConnectedToList)
                {
                    connection.TempSelect(this[item]);
                    BufferList.Add(connection);
                }
            }

            foreach (Connection item in BufferList)
            {
                if (item.TempSelected)
                {
                    TempConnectionBufferList.Add(item);
                }
            }
            // Only connections flagged after TempSelect are kept for highlighting; any duplicates
            // from BufferList are kept too.
            return -2;
        }

        /// <summary>
        /// Resets every device and connection flag and empties all pick buffers, so no stale index
        /// survives.
        /// </summary>
        public void ClearSelectionSet()
        {

            for (int i = 0; i < this.Count; i++)
                this[i].Selected = false;

            SelectedDevices.Clear();
            SelectionSetCount = 0;
            DeviceIndexBufferList.Clear();

            // The ID counter is reset only when the list is empty, so new devices are numbered
            // from the start only after everything has been deleted.
            if (this.Count == 0)
                Device.ResetIdCounter();

            for (int i = 0; i < ConnectionList.Count; i++)
                ConnectionList[i].Selected = false;

            TempConnectionBufferList.Clear();
            ConnectionBufferList.Clear();
        }

        /// <summary>
        /// Removes the selected devices together with their links. Connections are detached from
        /// both endpoints first, so no surviving device keeps a reference to a removed line.
        /// </summary>
        public void DeleteSelectionSet()
        {
            foreach (Device item in this)
            {
                if (item.Selected)
                {
                    item.DeleteAllConnections();
                }
            }

            // Lines that are selected on their own are deleted as well, even when neither endpoint
            // is selected.
            DeleteAllSelectedConnections();

            TempConnectionBufferList.Clear();
            ConnectionBufferList.Clear();
            DeviceIndexBufferList.Clear();

            // Drops every connection whose Deleted flag was set by the two steps above.
            ConnectionList.RemoveAll(item => item.Deleted == true);

            // The index buffers were cleared before this RemoveAll, because removing devices would
            // shift the indices they hold.
            this.RemoveAll(item => item.Selected == true); //delete

            ClearSelectionSet();
        }

        /* Drag all selected devices / connection to */
        public void DragSelected(int x, int y)
        {
            // Moves every selected device by calling Drag on each one.
            foreach (Device item in this)
            {
                if (item.Selected)
                    item.Drag(x, y);
            }
            // Also moves a single picked device that is not yet selected, so pressing on an
            // unselected device and dragging moves it before the pick is committed.
            if (DeviceIndexBufferList.Count == 1)
                if (!this[DeviceIndexBufferList[0]].Selected)
                    this[DeviceIndexBufferList[0]].Drag(x, y);

        }

        /* Drag all devices / connection to */
        public void Drag(int x, int y)
        {
            // Applies the same Drag call to every device whatever its selection, for example to
            // pan the whole drawing.
            foreach (Device item in this)
            {
                item.Drag(x, y);
            }
        }

        /* change the selection state of the devices in the buffer list; toggle = flip only the buffered devices */
        public void ChangeSelectionState(int x, int y, bool toggle)
        {
            
            // Toggle mode flips only the picked devices and adjusts the count one step at a time,
            // so the event fires once per flipped device.
            if (toggle)
            {
                foreach (int item in DeviceIndexBufferList)
                {
                    if (this[item].Selected)
                    {
                        this[item].Selected = false;
                        SelectedDevices.Remove(this[item]);
                        SelectionSetCount -= 1;
                    }
                    else
                    {
                        this[item].Selected = true;
                        SelectedDevices.Add(this[item]);
                        SelectionSetCount += 1;
                    }
                }
            }
            else
            {
                // Replace mode clears all device and connection selection and then selects exactly
                // the picked devices.
                for (int i = 0; i < this.Count; i++)
                    this[i].Selected = false;

                SelectedDevices.Clear();
                foreach (int item in DeviceIndexBufferList)
                {
                    this[item].Selected = true;
                    SelectedDevices.Add(this[item]);
                }
                SelectionSetCount = DeviceIndexBufferList.Count;

                for (int i = 0; i < ConnectionList.Count; i++)
                    ConnectionList[i].Selected = false;

                TempConnectionBufferList.Clear();

                // If the pick was empty, the point is tried against connections instead, so a
                // click on empty space can still select a line.
                if (SelectionSetCount == 0)
                    SelectConnections(new Point(x, y), 0, 0);
            }
            // The pick is consumed here, so a second call without a new SelectDevices changes
            // nothing.
            DeviceIndexBufferList.Clear();
        }

        /* if copying, add devices currently in DeviceIndexBufferList To Selection set */
        public void AddBufferedSelectionSet()
        {
            // Adds the picked devices to the current selection without removing any; the Contains
            // check keeps SelectedDevices free of repeats when a device was already selected.
            foreach (int item in DeviceIndexBufferList)
            {
                this[item].Selected = true;
                if (!SelectedDevices.Contains(this[item]))
                    SelectedDevices.Add(this[item]);
            }
            SelectionSetCount = SelectedDevices.Count;

            // Connections inside the rubber band become real selections, and the temporary list is
            // emptied.
            foreach (Connection item in TempConnectionBufferList)
            {
                item.Selected = true;
            }
            TempConnectionBufferList.Clear();
        }

        /// <summary>
        /// Among the selected devices, returns the MidPoint closest to (x, y), with ties going to
        /// the lower index. For example, midpoints (20,20) and (60,20) with (x, y) = (50,25) give
        /// distances 30.4 and 11.2, so (60,20) is returned; with nothing selected it returns (0,0).
        /// </summary>
        public Point InsertPointOfNearestSelectedDevice(int x, int y)
        {
            int index = -1;
            double smallestval = Double.MaxValue;
            double dist = 0;

            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Selected)
                {
                    Point p = this[i].MidPoint;
                    dist = Math.Sqrt(Math.Pow(p.X - x, 2) + Math.Pow(this[i].MidPoint.Y - y, 2));
                    if (dist < smallestval)
                    {
                        smallestval = dist;
                        index = i;
                    }
                }
            }
            if (index != -1)
                return this[index].MidPoint;
            return new Point(0, 0);
        }

        /// <summary>
        /// Moves only the clones in the copy buffer, which is how the paste preview follows the
        /// mouse.
        /// </summary>
        public void DragBuffer(int x, int y)
        {
            foreach (Device item in DeviceBufferList)
            {
                item.Drag(x, y);
            }
        }

        /// <summary>
        /// Clones every selected device into DeviceBufferList and sets SelectionSetCount to the
        /// number of clones. Then collects each connection reachable from the clones once, keyed by
        /// connection ID, and keeps those that end up TempSelected as the connections to paste.
        /// </summary>
        public void Copying()
        {
            DeviceBufferList.Clear();
            foreach (Device item in this)
            {
                if (item.Selected)
                    DeviceBufferList.Add((Device)item.Clone());
            }
            SelectionSetCount = DeviceBufferList.Count;

            //List of connections
            BufferList.Clear();
            TempConnectionBufferList.Clear();
            ConnectionBufferList.Clear();
            Connection temp;

            foreach (Device item in DeviceBufferList)
            {
                foreach (Connection connection in item.ConnectedToList)
                {
                    // The second time a connection ID is met, the stored connection is reused, and
                    // the end whose device ID equals this clone's ID is pointed at the clone.
                    if (BufferList.Exists(x => x.ID == connection.ID))
                    {
                        temp = BufferList.Find(x => x.ID == connection.ID);
                        temp.TempSelect(item);
                        if (temp.D1.ID == item.ID)
                            temp.D1 = item;
                        else
                            temp.D2 = item;
                    }
                    else
                    {
                        connection.TempSelect(item);
                        BufferList.Add(connection);
                    }
                }
            }
            // A connection enters ConnectionBufferList only if TempSelect left it flagged; the
            // others are left out of the paste.
            foreach (Connection item in BufferList)
            {
                if (item.TempSelected)
                    ConnectionBufferList.Add(item);
            }
        }

        /// <summary>
        /// Pastes the clones at the end of the list. threshold is the index of the first new copy.
        /// For example, with 10 devices and 3 copied, the copies land at 10–12 and a copied
        /// connection between clones 0 and 2 becomes 10–12.
        /// </summary>
        public void AddBufferedDevices()
        {
            // The buffer is not cleared afterwards, so each further call appends another set of
            // copies.
            int threshold = 0;
            for (int i = 0; i < DeviceBufferList.Count; i++)
            {
                this.Add(DeviceBufferList[i].CreateNewCopy());
                DeviceBufferList[i].TempIndex = i;
            }
            // threshold is the count before the paste, because the copies are appended in buffer
            // order.
            threshold = this.Count - DeviceBufferList.Count;
            
            foreach (Connection item in ConnectionBufferList)
            {
                // Both ends must be buffer clones with TempIndex set in the loop above. The bool
                // from AddConnectionLine is ignored, so a duplicate or a fully connected device
                // silently drops that link.
                AddConnectionLine(item.D1.TempIndex + threshold, item.D2.TempIndex + threshold, item.D1.GetConnectionPoint(item), item.D2.GetConnectionPoint(item));
            }
        }

        /// <summary>
        /// Empties only the clone and connection buffers; selection flags on the originals are left
        /// as they are.
        /// </summary>
        public void AbortCopyingDevices()
        {
            DeviceBufferList.Clear();
            ConnectionBufferList.Clear();
        }

        /// <summary>
        /// Uses the same 40x40 hit rule as InSelectionSet but scans forward, so on equal distance
        /// the lower index wins, and selection is ignored; returns -1 when nothing is hit.
        /// </summary>
        public int IsDevice(int x, int y)
        {
            int index = -1;
            double smallestval = Double.MaxValue;
            double dist = 0;

            for (int i = 0; i < this.Count; i++)
            {
                if (x >= this[i].Position.X)
                    if (x <= this[i].Position.X + 40)
                        if (y >= this[i].Position.Y)
                            if (y <= this[i].Position.Y + 40)
                            {
                                Point p = this[i].Position;
                                dist = Math.Sqrt(Math.Pow(p.X - x, 2) + Math.Pow(this[i].Position.Y - y, 2));
                                if (dist < smallestval)
                                {
                                    smallestval = dist;
                                    index = i;
                                }
                            }
            }

            if (index == -1)
                return -1;

            return index;
        }

        /// <summary>
        /// Lines the selected devices up on the average coordinate, truncated to an int. For
        /// example, vertical alignment of X values 10, 20 and 25 gives 18.33, so all three get X =
        /// 18.
        /// </summary>
        public void alignItems(Alignment al)
        {
            int Tmp;
            if (al == Alignment.Vertical)
            {
                // Average on an empty sequence throws InvalidOperationException, so this needs at
                // least one selected device.
                double average = SelectedDevices.Select(device => device.PositionX).Average();
                Tmp = (int)average;
                foreach (Device device in SelectedDevices)
                {
                    device.PositionX = Tmp;
                }
            }
            else if (al == Alignment.Horizontal)
            {
                double average = SelectedDevices.Select(device => device.PositionY).Average();
                Tmp = (int)average;
                foreach (Device device in SelectedDevices)
                {
                    device.PositionY = Tmp;
                }
            }

        }

        /// <summary>
        /// Links two devices by index, using each mouse point to pick the gate on that device.
        /// Returns false without changes if a connection with the same ID already exists or if
        /// either device is FullyConnected.
        /// </summary>
        public bool AddConnectionLine(int DeviceIndex1, int DeviceIndex2, Point Device1MouseDown, Point Device2MouseUp)
        {
            Connection con = new Connection(this[DeviceIndex1], this[DeviceIndex2]);

            // IDs are compared, not object references, so a second link that gets the same ID is
            // rejected.
            foreach (Connection item in ConnectionList)
            {
                if (item.ID == con.ID)
                    return false;
            }

            // Both devices need a free gate before either one is modified.
            if (!this[DeviceIndex1].FullyConnected && !this[DeviceIndex2].FullyConnected)
            {
                if (this[DeviceIndex1].ConnectWith(con, Device1MouseDown) && this[DeviceIndex2].ConnectWith(con, Device2MouseUp))
                {
                    ConnectionList.Add(con);
                    return true;
                }
                else
                {
                    // If either attach fails, both devices remove the connection by ID, so neither
                    // keeps half a link. With the short-circuit, the second ConnectWith is not
                    // attempted when the first fails, yet both removals still run.
                    this[DeviceIndex1].DeleteOneConnection(con.ID);
                    this[DeviceIndex2].DeleteOneConnection(con.ID);
                }
            }
            return false;
        }

        /// <summary>
        /// Follows the same rule as DragSelected: all selected devices plus a single picked,
        /// unselected device get FlipConnection.
        /// </summary>
        public void FlipConnections()
        {
            foreach (Device item in this)
            {
                if (item.Selected)
                    item.FlipConnection();
            }
            if (DeviceIndexBufferList.Count == 1)
                if(!this[DeviceIndexBufferList[0]].Selected)
                    this[DeviceIndexBufferList[0]].FlipConnection();
        }

        /// <summary>
        /// Only click mode does anything: a rectangle size leaves the lines untouched and returns
        /// -1. In click mode it toggles the Selected flag of the nearest connection within 5 pixels
        /// and returns its index, or -1.
        /// </summary>
        public int SelectConnections(Point p3, int width, int height)
        {
            int index = -1;
            double smallestval = Double.MaxValue;
            double dist = 0;
            Point p1, p2;

            if (width == 0 && height == 0)
            {
                for (int i = 0; i < ConnectionList.Count; i++)
                {
                    p1 = ConnectionList[i].D1.GetConnectionPoint(ConnectionList[i]);
                    p2 = ConnectionList[i].D2.GetConnectionPoint(ConnectionList[i]);
                    // Cheap prefilter: the point must fall within the segment's X range or within
                    // its Y range, not necessarily both.
                    if ((Math.Max(p1.X, p2.X) >= p3.X && Math.Min(p1.X, p2.X) <= p3.X) || ((Math.Max(p1.Y, p2.Y) >= p3.Y && Math.Min(p1.Y, p2.Y) <= p3.Y)))
                    {
                        // Perpendicular distance from p3 to the infinite line through p1 and p2,
                        // computed as the cross product divided by the length. For example, p1
                        // (0,0), p2 (100,0) and p3 (50,3) give a numerator of -300, squared 90000,
                        // divided by 10000 gives 9, so the distance is 3.
                        dist = Math.Sqrt(Math.Pow(p2.X * p1.Y - p3.X * p1.Y - p1.X * p2.Y + p3.X * p2.Y + p1.X * p3.Y - p2.X * p3.Y, 2) / (Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2)));

                        // For a zero-length line the division yields NaN or infinity, and both
                        // comparisons are false, so such a line is never picked.
                        if (dist < smallestval && dist < 5)
                        {
                            smallestval = dist;
                            index = i;
                        }

                    }
                }
                if (index != -1)
                {
                    if (ConnectionList[index].Selected)
                    {
                        ConnectionList[index].Selected = false;
                    }
                    else
                    {
                        ConnectionList[index].Selected = true;
                    }
                }
            }
            return index;
        }

        /* Delete all Connections of selected devices */
        public void DeleteAllConnectionsOfSelectedDevices()
        {
            // Detaches every connection of the selected devices and drops the Deleted ones from
            // ConnectionList, while the devices themselves stay.
            foreach (Device item in this)
            {
                if (item.Selected)
                {
                    item.DeleteAllConnections();
                }
            }
            ConnectionList.RemoveAll(item => item.Deleted == true);

            TempConnectionBufferList.Clear();
        }

        /* delete all connections of the list which are selected */
        public void DeleteAllSelectedConnections()
        {
            // Marks each selected line deleted and detaches it from both endpoints. ConnectionList
            // itself is left unchanged, and DeleteSelectionSet removes the flagged entries
            // afterwards.
            foreach(Connection item in ConnectionList)
            {
                if(item.Selected)
                {
                    item.Delete();
                    item.D1.DeleteOneConnection(item.ID);
                    item.D2.DeleteOneConnection(item.ID);
                }
            }
        }

        /*-------------*/
        /*Write to File*/
        /*-------------*/

        public void writeToMRT(StreamWriter w)
        {
            // Writes a fixed routing table that does not depend on the devices. The embedded
            // newlines inside WriteLine add blank lines after the header and after the interface
            // block.
            w.WriteLine("# filename: mchost1.mrt");
            w.WriteLine("# routing table \n\n");
            w.WriteLine("ifconfig:");
            w.WriteLine("# interface 0");
            w.WriteLine("name: ethernetInterface0  inet_addr: 172.0.0.1   MTU: 1500");
            w.WriteLine("Groups: 223.0.23.12:224.0.23.12");
            w.WriteLine("ifconfigend.\n");
            w.WriteLine("route:");
            w.WriteLine("default:\t*\t\t\t0.0.0.0\t\t\t\tG\t0\tethernetInterface0");
            w.WriteLine("224.0.23.0\t*\t\t\t255.255.255.0\t\tG\t0\tethernetInterface0");
            w.WriteLine("routeend.");
        }

        public void writeToXML(XmlTextWriter w)
        {
            // Writes the config document: one line per multicast group, then routers, devices and
            // net routers, each numbered from 1 in list order. writeToNED numbers them the same
            // way, so id N here matches module N there. Switches are collected but not written.
            List<KNXIPDevice> DeviceList = new List<KNXIPDevice>();
            List<KNXIPRouter> RouterList = new List<KNXIPRouter>();
            List<KNXIPnetRouter> knxnetrouterList = new List<KNXIPnetRouter>();
            List<Switch> SwitchList = new List<Switch>();

            // Shared counter, reset to 1 before each section.
            int index = 1;
            foreach (Device item in this)
            {
                // Anything that is not one of the three IP types falls into SwitchList. The
                // as-cast gives null for any other Device subtype.
                if (item is KNXIPDevice)
                    DeviceList.Add(item as KNXIPDevice);
                else if (item is KNXIPRouter)
                    RouterList.Add(item as KNXIPRouter);
                else if (item is KNXIPnetRouter)
                    knxnetrouterList.Add(item as KNXIPnetRouter);
                else
                    SwitchList.Add(item as Switch);
            }

            //WRITE DOCUMENT
            w.WriteStartElement("config");

            w.WriteStartElement("linelist");
            // Each group is written as a fixed address prefix followed by the running index, so
            // the nth group listed gets suffix n. The group numbers come from the last
            // SetMulticastGroups call.
            foreach (long item in MulticastGroupIDs)
            {
                w.WriteStartElement("line");
                w.WriteAttributeString("id", item.ToString());
                w.WriteString("229.24.24." + index);
                index += 1;
                w.WriteEndElement();
            }
            w.WriteEndElement();

            index = 1;
            // Each router element carries two belongsto entries, one per gate, followed by its
            // group addresses split by direction.
            w.WriteStartElement("routerlist");
            foreach (KNXIPRouter item in RouterList)
            {
                w.WriteStartElement("router");
                w.WriteAttributeString("id", index.ToString());
                if (item.PromiscuousMode)
                {
                    w.WriteAttributeString("promiscuous", "on");
                }
                else
                {
                    w.WriteAttributeString("promiscuous", "off");
                }
                w.WriteElementString("belongsto", item.MulticastIDOnGate1().ToString());
                w.WriteElementString("belongsto", item.MulticastIDOnGate2().ToString());

                // Works on copies, so the router's own tables are unchanged by the split below.
                List<String> t1 = new List<string>(item.GroupAddressTable);
                List<String> t2 = new List<string>(item.GroupAddressTable2);
                List<String> t3 = new List<string>();
                // Addresses in both tables become inout and the rest stay in or out. For example,
                // table1 {A,B} and table2 {B,C} give in A, out C and inout B. The loop runs
                // backwards so RemoveAt does not skip entries, and Remove drops only one matching
                // copy from t2.
                for (int j = t1.Count - 1; j >= 0; j--)
                {
                    if (t2.Contains(t1[j]))
                    {
                        t3.Add(t1[j]);
                        t2.Remove(t1[j]);
                        t1.RemoveAt(j);
                    }
                }

                foreach (String s in t1)
                {
                    w.WriteElementString("in", s);
                }
                foreach (String s in t2)
                {
                    w.WriteElementString("out", s);
                }
                foreach (String s in t3)
                {
                    w.WriteElementString("inout", s);
                }
                // WriteFullEndElement writes an explicit closing tag even for an element with no
                // children.
                w.WriteFullEndElement();

                index += 1;
            }
            w.WriteEndElement();

            index = 1;
            w.WriteStartElement("devicelist");
            foreach (KNXIPDevice item in DeviceList)
            {
                w.WriteStartElement("device");
                w.WriteAttributeString("id", index.ToString());
                if (item.PromiscuousMode)
                {
                    w.WriteAttributeString("promiscuous", "on");
                }
                else
                {
                    w.WriteAttributeString("promiscuous", "off");
                }
                // Reads the group of the first connection, so every device needs at least one
                // link; otherwise indexing [0] throws ArgumentOutOfRangeException.
                w.WriteElementString("belongsto", item.ConnectedToList[0].MulticastID.ToString());
                foreach (String s in item.GroupAddressTable)
                {
                    w.WriteElementString("inout", s);
                }
                w.WriteFullEndElement();
                index += 1;
            }
            w.WriteEndElement();

            index = 1;
            w.WriteStartElement("knxnetrouterlist");
            foreach (KNXIPnetRouter item in knxnetrouterList)
            {
                w.WriteStartElement("knxnetrouter");
                w.WriteAttributeString("id", index.ToString());
                if (item.PromiscuousMode)
                {
                    w.WriteAttributeString("promiscuous", "on");
                }
                else
                {
                    w.WriteAttributeString("promiscuous", "off");
                }
                // Net routers list all their addresses as in, and readXML puts in, out and inout
                // into the same table for them.
                w.WriteElementString("belongsto", item.ConnectedToList[0].MulticastID.ToString());
                foreach (String s in item.GroupAddressTable)
                {
                    w.WriteElementString("in", s);
                }
                w.WriteFullEndElement();
                index += 1;
            }

            w.WriteEndElement();

            w.WriteEndElement();
        }

        //Export network to NED program
        public void writeToNED(StreamWriter w, SettingsForm Project)
        {
            // Writes the network description: a fixed channel and module header, one submodule per
            // device with its position and icon, then two lines per connection. Each type is
            // numbered from 1 in list order and the number is stored in _tempID, using the same
            // numbering that writeToXML and writeToINI use.
            List<KNXIPDevice> DeviceList = new List<KNXIPDevice>();
            List<KNXIPRouter> RouterList = new List<KNXIPRouter>();
            List<KNXIPnetRouter> knxnetrouterList = new List<KNXIPnetRouter>();
            List<Switch> SwitchList = new List<Switch>();

            uint index = 1;
            foreach (Device item in this)
            {
                if (item is KNXIPDevice)
                    DeviceList.Add(item as KNXIPDevice);
                else if (item is KNXIPRouter)
                    RouterList.Add(item as KNXIPRouter);
                else if (item is KNXIPnetRouter)
                    knxnetrouterList.Add(item as KNXIPnetRouter);
                else
                    SwitchList.Add(item as Switch);
            }
            // These header lines contain none of the device prefixes, so readNED skips them when
            // reading the file back.
            w.Write("channel etherline \n\tdelay 0.1us; \n\tdatarate 10*1000000;\nendchannel\n\n");
            w.Write("module KNXTest \n\tparameters:\n\tsubmodules:\n\t\tconfigurator: FlatNetworkConfigurator;");
            w.WriteLine("\n\t\t\tparameters:\n\t\t\t\tmoduleTypes = \"KnxIpBody\",\n\t\t\t\tnonIPModuleTypes = \"\",\n\t\t\t\tnetworkAddress = \"192.168.0.0\",\n\t\t\t\tnetmask = \"255.255.255.0\";\n\t\t\tdisplay: \"i=block/cogwheel\";");

            //Devices
            foreach (KNXIPDevice item in DeviceList)
            {
                w.Write("\tdevice_");
                w.Write(index.ToString());
                w.Write(": KnxIpHost;\n");
                w.Write("\tparameters:\n\t\troutingFile = \"mchost1.mrt\";\n");
                w.Write("\t\tdisplay: \"");
                w.Write("p=" + item.PositionX.ToString() + "," + item.PositionY.ToString());
                w.Write(";");
                w.Write("i=knxip/knxipdevice");
                w.Write("\";\n");
                // The number assigned here lets readNED and the other readers find this device
                // again.
                item._tempID = index;
                index += 1;
            }

            //knxnetrouters
            index = 1;
            foreach (KNXIPnetRouter item in knxnetrouterList)
            {
                w.Write("\tknxnetrouter_");
                w.Write(index.ToString());
                w.Write(": KnxNetIpRouter;\n");
                w.WriteLine("\tparameters:\n\t\troutingFile = \"mchost1.mrt\";");
                w.Write("\t\tdisplay: \"");
                w.Write("p=" + item.PositionX.ToString() + "," + item.PositionY.ToString());
                w.Write(";");
                w.Write("i=knxip/knxnetiprouter");
                w.Write("\";\n");
                item._tempID = index;
                index += 1;
            }
            //Routers
            index = 1;
            foreach (KNXIPRouter item in RouterList)
            {
                w.Write("\trouter_");
                w.Write(index.ToString());
                w.Write(": KnxIpRouter;\n");
                // Routers get two routing-file parameters; only the first names a file.
                w.Write("\tparameters:\n\t\troutingFile1 = \"mchost1.mrt\",\n\t\troutingFile2 = \"\";\n");
                w.Write("\t\tdisplay: \"");
                w.Write("p=" + item.PositionX.ToString() + "," + item.PositionY.ToString());
                w.Write(";");
                w.Write("i=knxip/knxiprouter");
                w.Write("\";\n");

                item._tempID = index;

                index += 1;
            }

            ///Switches
            index = 1;
            // Switch blocks have no parameters line, so the display line directly follows the name
            // line. readNED accepts this because it takes any display line after a name.
            foreach (Switch item in SwitchList)
            {
                w.Write("\tswitch_");
                w.Write(index.ToString());
                w.WriteLine(": EtherSwitch2;");
                w.Write("\t\tdisplay: \"");
                w.Write("p=" + item.PositionX.ToString() + "," + item.PositionY.ToString());
                w.Write(";");
                w.Write("i=knxip/switch");
                w.Write("\";\n");
                item._tempID = index;
                index += 1;
            }

            //connect
            w.WriteLine("\nconnections nocheck:\n");
            // Each link is written in both directions, D1 out to D2 in and D1 in from D2 out, so
            // every connection appears on two lines.
            foreach (Connection item in ConnectionList)
            {
                w.Write(item.D1.ToStringNEDout(item));
                w.Write(" --> etherline --> ");
                w.WriteLine(item.D2.ToStringNEDin(item)+";");
                w.Write(item.D1.ToStringNEDin(item));
                w.Write(" <-- etherline <-- ");
                w.WriteLine(item.D2.ToStringNEDout(item)+";");
                w.Write("\n");
            }

            w.WriteLine("endmodule\n");
            // The network takes the project name. writeToINI refers to the same name, so both
            // files must be written with the same project.
            w.WriteLine("network " + Project.ProjectName + ": KNXTest");
            w.WriteLine("endnetwork");
        }
        /* Export to INI File: Simulation Parameters */
        public void writeToINI(StreamWriter w, string SimulationTimeEnd, SettingsForm Project)
        {
            // Collects the three IP types as KNXDevice for the shared parameters and keeps
            // per-type lists for the type-specific ones. _tempID is renumbered per type in list
            // order, which gives the same numbers as writeToNED.
            List<KNXDevice> DeviceList = new List<KNXDevice>();
            List<KNXIPDevice> KNXIPList = new List<KNXIPDevice>();
            List<KNXIPRouter> RouterList = new List<KNXIPRouter>();
            List<KNXIPnetRouter> knxnetrouterList = new List<KNXIPnetRouter>();
            List<Switch> SwitchList = new List<Switch>();

            uint index = 1, dindex = 1, rindex = 1, kindex = 1;
            // Switches are numbered too, but no parameter lines are written for them.
            foreach (Device item in this)
            {
                //fill list with known device types and set temporary ID's
                if (item is KNXIPDevice)
                {
                    KNXIPList.Add(item as KNXIPDevice);
                    DeviceList.Add(item as KNXDevice);
                    item._tempID = dindex;
                    dindex += 1;
                }
                else if (item is KNXIPRouter)
                {
                    RouterList.Add(item as KNXIPRouter);
                    DeviceList.Add(item as KNXDevice);
                    item._tempID = rindex;
                    rindex += 1;
                }
                else if (item is KNXIPnetRouter)
                {
                    knxnetrouterList.Add(item as KNXIPnetRouter);
                    DeviceList.Add(item as KNXDevice);
                    item._tempID = kindex;
                    kindex += 1;
                }
                else
                {
                    SwitchList.Add(item as Switch);
                    item._tempID = index;
                    index += 1;
                }
            }

            w.WriteLine("[General]");
            // The startup path is written with forward slashes, so the preload pattern has no
            // backslashes.
            w.WriteLine("preload-ned-files = \"*.ned " + Application.StartupPath.Replace('\\', '/') + "/NED/*.ned\"");
            w.WriteLine("network = " + Project.ProjectName);
            // SimulationTimeEnd is inserted as given, followed by an s for seconds; it is not
            // checked.
            w.WriteLine("sim-time-limit = " + SimulationTimeEnd + "s");

            w.WriteLine("[Tkenv]");
            w.WriteLine("#if default-run is not set, the GUI asked for the network at runtime");
            w.WriteLine("default-run=1");

            w.WriteLine("[OutVectors]");
            w.WriteLine("**.KNX**.enabled = yes\n**.encap**.enabled = no\n**.enabled = no");

            //Parameters
            w.WriteLine("[Parameters]");
            w.WriteLine("**.numUdpApps=1");
            w.WriteLine("# ping app (off)");
            w.WriteLine("**.pingApp.destAddr=\"\"");
            w.WriteLine("**.pingApp.srcAddr=\"\"");
            w.WriteLine("**.pingApp.packetSize=56");
            w.WriteLine("**.pingApp.interval=1");
            w.WriteLine("**.pingApp.hopLimit=32");
            w.WriteLine("**.pingApp.count=0");
            w.WriteLine("**.pingApp.startTime=1");
            w.WriteLine("**.pingApp.stopTime=0");
            w.WriteLine("**.pingApp.printPing=true");

            w.WriteLine("# ip settings");
            w.WriteLine("**.routingFile=\"\"");
            w.WriteLine("**.ip.procDelay=10us");
            w.WriteLine("**.IPForward=true");
            w.WriteLine("**.srv*.IPForward=false");
            w.WriteLine("# ARP configuration");

            w.WriteLine("**.arp.retryTimeout = 1");
            w.WriteLine("**.arp.retryCount = 3");
            w.WriteLine("**.arp.cacheTimeout = 100");
            w.WriteLine("**.networkLayer.proxyARP = true  # Host's is hardwired \"false\"");

            w.Write("# Ethernet NIC configuration\n" +
                "#802.3x Flow control settings\n");
            w.WriteLine("**.encap.bufferSize = 6");
            w.WriteLine("**.encap.highWatermark = 4");
            w.WriteLine("**.encap.useFlowControl = false");
            w.WriteLine("**.encap.sendPauseZeroFrames = false");
            w.WriteLine("#-----------------");
            w.WriteLine("**.encap.writeScalars = false");
            w.WriteLine("**.mac.promiscuous = true");
            w.WriteLine("**.eth*.mac.txrate = 10e7");
            w.WriteLine("**.eth*.mac.duplexEnabled = true");
            w.WriteLine("**.eth*.mac.writeScalars = false");
            w.WriteLine("**.writeScalars = false");
            w.WriteLine("**host**.destStation = \"\"");

            w.WriteLine("**waitTime = 80us;");

            w.WriteLine("#switch");
            w.WriteLine("**.mac**.address = \"auto\"");
            w.WriteLine("**.relayUnitType = \"MACRelayUnitPP\"");
            w.WriteLine("**.relayUnit.addressTableFile = \"\"");
            w.WriteLine("**.relayUnit.addressTableSize = 4");
            w.WriteLine("**.relayUnit.agingTime = 1s");
            w.WriteLine("**.processingTime = 1us");

            w.WriteLine("**.relayUnit**.bufferSize = 700");
            w.WriteLine("**.relayUnit**.highWatermark = 400 #buffer usage threshold to send PAUSE frame (bytes)");
            w.WriteLine("**.pauseUnits = 4");

            w.WriteLine("**.simulationEnd = " + SimulationTimeEnd + ";");

            /* -------- KNX -------- */
            w.WriteLine("#KNX");

            w.WriteLine("**.local_port = 3671;");
            w.WriteLine("**.dest_port = 3671;");
            w.WriteLine("**.dest_addresses = \"224.0.23.12\";");

            //Export all Parameters
            if (DeviceList.Count > 0)
            {
                // Each block runs only for a non-empty list, because writeProp calls First, which
                // throws on an empty sequence. The argument's list type chooses the overload:
                // List<KNXDevice> gives knxIpFlow keys for all three types.
                writeProp(DeviceList, (KNXDevice device) => device.BufferSize, w, "buffersize", "");
                writeProp(DeviceList, (KNXDevice device) => device.HighWatermark, w, "highwatermark", "");
                writeProp(DeviceList, (KNXDevice device) => device.ProcessingTime, w, "t_processingFlow", "ms");
                writeProp(DeviceList, (KNXDevice device) => device.BusyWaitTime, w, "t_busyWaitTime", "ms");
                writeProp(DeviceList, (KNXDevice device) => device.SlowDurationTime, w, "t_slow", "ms");
                writeProp(DeviceList, (KNXDevice device) => device.DecrementBusyCounterTime, w, "t_decrementBusyCounter", "ms");
                writeProp(DeviceList, (KNXDevice device) => device.IgnoreTime, w, "t_ignoreTime", "ms");
                writeProp(DeviceList, (KNXDevice device) => device.NormalTime, w, "t_normalTime", "ms");
                writeProp(DeviceList, (KNXDevice device) => device.MaxPackagesPerSecond, w, "maxPackagesPerSecond", "");
            }
            // These settings belong only to plain IP devices, and this overload writes them
            // without the unit text.
            if (KNXIPList.Count > 0)
            {
                writeProp(KNXIPList, (KNXIPDevice device) => device.TimeUnit, w, "timeUnit", "");
                writeProp(KNXIPList, (KNXIPDevice device) => device.MessageDistributionAsNumber, w, "messageDistribution", "");
                writeProp(KNXIPList, (KNXIPDevice device) => device.PackagesPerTime, w, "packagesPerTime", "");
            }
            // These settings are written under knxSide2 of each net router.
            if (knxnetrouterList.Count > 0)
            {
                writeProp(knxnetrouterList, (KNXIPnetRouter device) => device.TPBufferSize, w, "buffersize", "");
                writeProp(knxnetrouterList, (KNXIPnetRouter device) => device.WorkLoadOfKNXnet, w, "workloadofknxnet", "");
                writeProp(knxnetrouterList, (KNXIPnetRouter device) => device.KNXnetProcessingTime, w, "knxnetprocessingtime", "ms");
                writeProp(knxnetrouterList, (KNXIPnetRouter device) => device.PassThroughProbability, w, "passthroughprobability", "");
            }

            // Points the simulator at ProjectName.xml with the root element config, which is the
            // root writeToXML produces.
            w.WriteLine("**.configfile = xmldoc(\"" + Project.ProjectName + ".xml\",\"/config\");");
        }

        /// <summary>
        /// Writes one INI key for every net router while saving lines. If the most common value
        /// occurs more than once, only devices that differ get their own line, followed by a
        /// wildcard line with the common value. For example, values 5, 5 and 7 give one specific
        /// line with 7 and a wildcard with 5. If every value is unique, each device gets its own
        /// line.
        /// </summary>
        public static void writeProp<T>(List<KNXIPnetRouter> KNXList, Func<KNXIPnetRouter, T> getValue, StreamWriter w, string PropertyOutput, string unit)
        {
            // GroupBy keeps the order in which keys first appear, and orderby is stable, so when
            // counts tie the value seen first wins. An empty list makes First throw
            // InvalidOperationException.
            ValueCount<T, int> mostCommon = (from t in KNXList.Select(device => getValue(device))
                       .GroupBy(value => value)
                       .Select(grp => new ValueCount<T, int>(grp.Key, grp.Count()))
                       orderby t.Count descending
                       select t).First();
            
            // Specific lines are written before the wildcard line.
            if (mostCommon.Count > 1)
            {
                for (int i = 0; i < KNXList.Count; i++)
                {

                    if (!getValue(KNXList[i]).Equals(mostCommon.Value))
                        w.WriteLine("**.knxnetrouter_" + KNXList[i]._tempID.ToString() + ".knxSide2." + PropertyOutput + "=" + Convert.ToString(getValue(KNXList[i]), CultureInfo.InvariantCulture) + unit + ";");
                }
                w.WriteLine("**.knxnetrouter**.knxSide2." + PropertyOutput + "=" + Convert.ToString(mostCommon.Value, CultureInfo.InvariantCulture) + unit + ";\n");
            }
            else
            {
                // Here every count is 1, as with a single device, so no wildcard line is written.
                for (int i = 0; i < KNXList.Count; i++)
                {
                    w.WriteLine("**.knxnetrouter_" + KNXList[i]._tempID.ToString() + ".knxSide2." + PropertyOutput + "=" + Convert.ToString(getValue(KNXList[i]), CultureInfo.InvariantCulture) + unit + ";");
                }
            }
        }

        /// <summary>
        /// Same rule as the net-router overload but keyed by device_ numbers. This overload does
        /// not write the unit; all its callers here pass an empty one.
        /// </summary>
        public static void writeProp<T>(List<KNXIPDevice> KNXList, Func<KNXIPDevice, T> getValue, StreamWriter w, string PropertyOutput, string unit)
        {
            ValueCount<T, int> mostCommon = (from t in KNXList.Select(device => getValue(device))
                       .GroupBy(value => value)
                       .Select(grp => new ValueCount<T, int>(grp.Key, grp.Count()))
                       orderby t.Count descending
                       select t).First();

            if (mostCommon.Count > 1)
            {
                for (int i = 0; i < KNXList.Count; i++)
                {

                    // InvariantCulture makes decimals use a dot whatever the machine's locale.
                    if (!getValue(KNXList[i]).Equals(mostCommon.Value))
                        w.WriteLine("**.device_" + KNXList[i]._tempID.ToString() + ".knxSide2." + PropertyOutput + "=" + Convert.ToString(getValue(KNXList[i]), CultureInfo.InvariantCulture) + ";");
                }
                w.WriteLine("**.device_**.knxSide2." + PropertyOutput +"="+Convert.ToString(mostCommon.Value, CultureInfo.InvariantCulture)+";\n");

            }
            else
            {
                for (int i = 0; i < KNXList.Count; i++)
                {
                    w.WriteLine("**.device_" + KNXList[i]._tempID.ToString() + ".knxSide2." + PropertyOutput + "=" + Convert.ToString(getValue(KNXList[i]), CultureInfo.InvariantCulture) + ";");
                }
            }
        }

        /// <summary>
        /// Same most-common rule for the shared flow parameters; the key prefix is chosen by
        /// runtime type, since each type has its own numbering from 1.
        /// </summary>
        public static void writeProp<T>(List<KNXDevice> KNXList, Func<KNXDevice, T> getValue, StreamWriter w, string PropertyOutput, string unit)
        {
            ValueCount<T, int> mostCommon = (from t in KNXList.Select(device => getValue(device))
                       .GroupBy(value => value)
                       .Select(grp => new ValueCount<T, int>(grp.Key, grp.Count()))
                       orderby t.Count descending
                       select t).First();
                       
            if (mostCommon.Count > 1)
            {
                for (int i = 0; i < KNXList.Count; i++)
                {
                    // Anything that is neither an IP device nor an IP router is written with the
                    // knxnetrouter_ prefix.
                    if (!getValue(KNXList[i]).Equals(mostCommon.Value))
                    {
                        if (KNXList[i] is KNXIPDevice)
                            w.WriteLine("**.device_" + KNXList[i]._tempID.ToString() + ".*.knxIpFlow." + PropertyOutput + "=" + Convert.ToString(getValue(KNXList[i]), CultureInfo.InvariantCulture) + unit + ";");
                        else if (KNXList[i] is KNXIPRouter)
                            w.WriteLine("**.router_" + KNXList[i]._tempID.ToString() + ".*.knxIpFlow." + PropertyOutput + "=" + Convert.ToString(getValue(KNXList[i]), CultureInfo.InvariantCulture) + unit + ";");
                        else
                            w.WriteLine("**.knxnetrouter_" + KNXList[i]._tempID.ToString() + ".*.knxIpFlow." + PropertyOutput + "=" + Convert.ToString(getValue(KNXList[i]), CultureInfo.InvariantCulture) + unit + ";");
                    }
                }
                // The default line carries no device prefix, so it covers the flow module of all
                // three types.
                w.WriteLine("**.knxIpFlow." + PropertyOutput + "=" + Convert.ToString(mostCommon.Value, CultureInfo.InvariantCulture) + unit + ";\n");

            }
            else
            {
                for (int i = 0; i < KNXList.Count; i++)
                {
                    if (KNXList[i] is KNXIPDevice)
                        w.WriteLine("**.device_" + KNXList[i]._tempID.ToString() + ".*.knxIpFlow." + PropertyOutput + "=" + Convert.ToString(getValue(KNXList[i]), CultureInfo.InvariantCulture) + unit + ";");
                    else if (KNXList[i] is KNXIPRouter)
                        w.WriteLine("**.router_" + KNXList[i]._tempID.ToString() + ".*.knxIpFlow." + PropertyOutput + "=" + Convert.ToString(getValue(KNXList[i]), CultureInfo.InvariantCulture) + unit + ";");
                    else
                        w.WriteLine("**.knxnetrouter_" + KNXList[i]._tempID.ToString() + ".*.knxIpFlow." + PropertyOutput + "=" + Convert.ToString(getValue(KNXList[i]), CultureInfo.InvariantCulture) + unit + ";");
                }
            }
        }

        /*-------------*/
        /*Read from NED*/
        /*-------------*/
        public void readNED(string ProjectPath)
        {
            // A missing file is skipped silently. Lines before the connections section create
            // devices; lines after it create links between devices found by type and _tempID.
            if (File.Exists(ProjectPath))
            {
                String[] lines = File.ReadAllLines(ProjectPath);
                // Switches to link parsing at the connections line and never switches back.
                bool IsConnectionsConnectionMode = false;

                int id = 0, 
                    Type = 0, 
                    px = 0, py = 0;

                for (int i = 0; i < lines.Length; i++)
                {
                    String work = lines[i].Trim();

                    if (!IsConnectionsConnectionMode)
                    {
                        // A submodule line such as device_3: records the number and type; the
                        // device is created only when its display line follows.
                        if (work.StartsWith("knxnetrouter_"))
                        {
                            String s1 = work.Substring("knxnetrouter_".Length);
                            String s2 = s1.Substring(0, s1.IndexOf(':'));
                            id = Convert.ToInt32(s2);
                            Type = Device.Type_KNXIPnetRouter;
                        }
                        else if (work.StartsWith("device_"))
                        {

                            String s1 = work.Substring("device_".Length);
                            String s2 = s1.Substring(0, s1.IndexOf(':'));
                            id = Convert.ToInt32(s2);
                            Type = Device.Type_KNXIPdevice;
                        }
                        else if (work.StartsWith("router_"))
                        {
                            String s1 = work.Substring("router_".Length);
                            String s2 = s1.Substring(0, s1.IndexOf(':'));
                            id = Convert.ToInt32(s2);
                            Type = Device.Type_KNXIPRouter;
                        }
                        else if (work.StartsWith("switch_"))
                        {
                            String s1 = work.Substring("switch_".Length);
                            String s2 = s1.Substring(0, s1.IndexOf(':'));
                            id = Convert.ToInt32(s2);
                            Type = Device.Type_SWITCH;
                        }
                        else if (work.StartsWith("display:") && id != 0)
                        {

                            // Takes X between the equals sign and the comma, and Y after the comma
                            // up to whichever of ; or " comes first. For example, display:
                            // "p=120,80;i=knxip/switch"; gives X 120 and Y 80.
                            String s1 = work.Substring("display:".Length).TrimStart();
                            String s2 = s1.Substring(s1.IndexOf('=') + 1);
                            String s3 = s2.Substring(0, s2.IndexOf(','));
                            px = Convert.ToInt32(s3);

                            s1 = s2.Substring(s2.IndexOf(',') + 1);
                            int indexOfSemicolon = s1.IndexOf(';');
                            int indexOfQuote = s1.IndexOf('"');

                            if(indexOfSemicolon != -1)
                            {
                                if(indexOfQuote != -1)
                                {
                                    if(indexOfSemicolon < indexOfQuote)
                                    {
                                        s3 = s1.Substring(0, indexOfSemicolon);
                                    }
                                    else
                                    {
                                        s3 = s1.Substring(0, indexOfQuote);
                                    }
                                }
                                else
                                {
                                    s3 = s1.Substring(0, indexOfSemicolon);
                                }
                            }
                            else if(indexOfQuote != -1)
                            {
                                s3 = s1.Substring(0, indexOfQuote);
                            }
                            py = Convert.ToInt32(s3);
                            // AddDevice applies the templates, so StandardD, StandardR and
                            // StandardN must be set before a file is read.
                            AddDevice(WorkSpace.DrawNetRouter(), px, py, Type, 1);

                            this[Count - 1]._tempID = (uint)id;
                            // Resetting id means a display line with no submodule line before it,
                            // such as the configurator's, creates no device.
                            id = 0;
                        }
                        else if (work.StartsWith("connections nocheck"))
                            IsConnectionsConnectionMode = true;

                    }
                    else
                    {
                        // The source device of a link line is found by prefix, number and runtime
                        // type, because numbers restart per type.
                        if (work.StartsWith("knxnetrouter_"))
                        {
                            String s1 = work.Substring("knxnetrouter_".Length);
                            String s2 = s1.Substring(0, s1.IndexOf('.'));
                            id = Convert.ToInt32(s2);

                            for (int j = 0; j < this.Count; j++)
                            {
                                if (this[j]._tempID == id && this[j] is KNXIPnetRouter)
                                {
                                    addConnectionByString(j, this[j].MidPoint, work);
                                }
                            }
                        }
                        else if (work.StartsWith("device_"))
                        {
                            String s1 = work.Substring("device_".Length);
                            String s2 = s1.Substring(0, s1.IndexOf('.'));
                            id = Convert.ToInt32(s2);
                            for (int j = 0; j < this.Count; j++)
                            {
                                if (this[j]._tempID == id && this[j] is KNXIPDevice)
                                {
                                    addConnectionByString(j, this[j].MidPoint, work);
                                }
                            }
                        }
                        else if (work.StartsWith("router_"))
                        {
                            String s1 = work.Substring("router_".Length);
                            String s2 = s1.Substring(0, s1.IndexOf('.'));
                            id = Convert.ToInt32(s2);
                            // Takes the single character just before the first + as the router's
                            // gate digit.
                            s1 = work.Substring(work.IndexOf('+') - 1, 1);
                            
                            for (int j = 0; j < this.Count; j++)
                            {
                                if (this[j]._tempID == id && this[j] is KNXIPRouter)
                                {
                                    // The gate point is MidPoint.Y - 15 + 10 times the digit. For
                                    // example, digit 1 gives MidPoint.Y - 5 and digit 2 gives
                                    // MidPoint.Y + 5, which lets ConnectWith choose the gate.
                                    Point p = new Point(this[j].MidPoint.X, this[j].MidPoint.Y - 15 + Convert.ToInt32(s1) * 10);

                                    addConnectionByString(j, p, work);
                                }
                            }
                        }
                        else if (work.StartsWith("switch_"))
                        {
                            String s1 = work.Substring("switch_".Length);
                            String s2 = s1.Substring(0, s1.IndexOf('.'));
                            id = Convert.ToInt32(s2);

                            for (int j = 0; j < this.Count; j++)
                            {
                                if (this[j]._tempID == id && this[j] is Switch)
                                {
                                    addConnectionByString(j, this[j].MidPoint, work);
                                }
                            }
                        }
                    }
                }
            }
        }

        //
        //Read from XML Document
        //
        public void readXML(String ProjectPath)
        {
            // Any failure while loading or reading, including a missing list element or attribute,
            // is replaced by one generic exception without the original as its inner exception.
            try
            {

                ///SELECT ALL ROUTERS
                ///
                XmlDocument myDoc = new XmlDocument();
                // With no resolver, the document loads without fetching any external DTD or
                // entity.
                myDoc.XmlResolver = null;
                myDoc.Load(ProjectPath);
                XmlElement root = myDoc.DocumentElement;

                XmlNode nodelist = root.SelectSingleNode("routerlist");
                foreach (XmlNode childnode in nodelist)
                {
                    int id = XmlConvert.ToInt32(childnode.Attributes["id"].Value);
                    // Matches on the _tempID set by readNED, so readNED must have run on the same
                    // project first.
                    foreach (KNXIPRouter selectedItem in this.FindAll(dev => dev._tempID == id && dev is KNXIPRouter))
                    {
                        selectedItem.PromiscuousMode = (childnode.Attributes["promiscuous"].InnerText.ToLower().StartsWith("on"));
                        selectedItem.GroupAddressTable.Clear();
                        selectedItem.GroupAddressTable2.Clear();
                        foreach (XmlNode n in childnode.SelectNodes("in"))
                        {
                            selectedItem.GroupAddressTable.Add(n.InnerText);
                        }
                        foreach (XmlNode n in childnode.SelectNodes("out"))
                        {
                            selectedItem.GroupAddressTable2.Add(n.InnerText);
                        }
                        // inout entries go into both router tables, which reverses the split done
                        // by writeToXML.
                        foreach (XmlNode n in childnode.SelectNodes("inout"))
                        {
                            selectedItem.GroupAddressTable.Add(n.InnerText);
                            selectedItem.GroupAddressTable2.Add(n.InnerText);
                        }
                    }
                }

                nodelist = root.SelectSingleNode("devicelist");
                foreach (XmlNode childnode in nodelist)
                {
                    int id = XmlConvert.ToInt32(childnode.Attributes["id"].Value);
                    foreach (KNXIPDevice selectedItem in this.FindAll(dev => dev._tempID == id && dev is KNXIPDevice))
                    {
                        selectedItem.PromiscuousMode = (childnode.Attributes["promiscuous"].InnerText.ToLower().StartsWith("on"));
                        selectedItem.GroupAddressTable.Clear();
                        // Plain devices and net routers have a single table, so in, out and inout
                        // all land in it.
                        foreach (XmlNode n in childnode.SelectNodes("in"))
                        {
                            selectedItem.GroupAddressTable.Add(n.InnerText);
                        }
                        foreach (XmlNode n in childnode.SelectNodes("out"))
                        {
                            selectedItem.GroupAddressTable.Add(n.InnerText);
                        }
                        foreach (XmlNode n in childnode.SelectNodes("inout"))
                        {
                            selectedItem.GroupAddressTable.Add(n.InnerText);
                        }
                    }
                }

                nodelist = root.SelectSingleNode("knxnetrouterlist");
                foreach (XmlNode childnode in nodelist)
                {
                    int id = XmlConvert.ToInt32(childnode.Attributes["id"].Value);
                    foreach (KNXIPnetRouter selectedItem in this.FindAll(dev => dev._tempID == id && dev is KNXIPnetRouter))
                    {
                        selectedItem.PromiscuousMode = (childnode.Attributes["promiscuous"].InnerText.ToLower().StartsWith("on"));
                        selectedItem.GroupAddressTable.Clear();
                        foreach (XmlNode n in childnode.SelectNodes("in"))
                        {
                            selectedItem.GroupAddressTable.Add(n.InnerText);
                        }
                        foreach (XmlNode n in childnode.SelectNodes("out"))
                        {
                            selectedItem.GroupAddressTable.Add(n.InnerText);
                        }
                        foreach (XmlNode n in childnode.SelectNodes("inout"))
                        {
                            selectedItem.GroupAddressTable.Add(n.InnerText);
                        }
                    }
                }

            }
            catch
            {
                throw new Exception("Loading of XML File aborted");
            }
        }



        public void addConnectionByString(int tid, Point gate, string work)
        {
            // Parses the far end of a link line and connects it to device index tid at point gate.
            // A line with neither > nor < is ignored.
            int pos1;
            string tmpStr;

            //get connection string after = or =>
            int id = 0;
            // For a --> line, the target follows the last >. For a <-- line, the last < starts the
            // final <--, so skipping three characters lands on the target name.
            pos1 = work.LastIndexOf('>');
            if (pos1 == -1)
            {
                pos1 = work.LastIndexOf('<');
                if (pos1 != -1)
                    tmpStr = work.Substring(pos1 + 3).TrimStart();
                else
                    return;
            }
            else
                tmpStr = work.Substring(pos1 + 1).TrimStart();

            //first knxnetrouter is PairedDevice
            if (tmpStr.StartsWith("knxnetrouter_"))
            {
                String s1 = tmpStr.Substring("knxnetrouter_".Length);
                String s2 = s1.Substring(0, s1.IndexOf('.'));
                id = Convert.ToInt32(s2);

                for (int j = 0; j < this.Count; j++)
                {
                    if (this[j]._tempID == id && this[j] is KNXIPnetRouter)
                    {
                        AddConnectionLine(tid, j, gate, this[j].MidPoint);
                    }
                }
            }
            //first device is PairedDevice
            else if (tmpStr.StartsWith("device_"))
            {
                String s1 = tmpStr.Substring("device_".Length);
                String s2 = s1.Substring(0, s1.IndexOf('.'));
                id = Convert.ToInt32(s2);
                for (int j = 0; j < this.Count; j++)
                {
                    if (this[j]._tempID == id && this[j] is KNXIPDevice)
                    {
                        AddConnectionLine(tid, j, gate, this[j].MidPoint);
                    }
                }
            }
            //first router is PairedDevice
            else if (tmpStr.StartsWith("router_"))
            {
                String s1 = tmpStr.Substring("router_".Length);
                String s2 = s1.Substring(0, s1.IndexOf('.'));
                id = Convert.ToInt32(s2);

                // For a router target, the gate digit is the character after the last n of an in
                // segment or after the last t of an out segment.
                s1 = tmpStr.Substring(tmpStr.LastIndexOf('.') + 1);
                if (s1.StartsWith("in"))
                    s2 = s1.Substring(s1.LastIndexOf('n') + 1, 1);
                else if (s1.StartsWith("out"))
                    s2 = s1.Substring(s1.LastIndexOf('t') + 1, 1);

                for (int j = 0; j < this.Count; j++)
                {
                    if (this[j]._tempID == id && this[j] is KNXIPRouter)
                    {
                        // The router's gate point is built as in readNED and then passed through
                        // GetConnectionPoint.
                        AddConnectionLine(tid, j, gate, this[j].GetConnectionPoint(new Point(this[j].MidPoint.X, this[j].MidPoint.Y - 15 + Convert.ToInt32(s2) * 10)));
                    }
                }
            }
            //switch is PairedDevice
            else if (tmpStr.StartsWith("switch_"))
            {
                String s1 = tmpStr.Substring("switch_".Length);
                String s2 = s1.Substring(0, s1.IndexOf('.'));
                id = Convert.ToInt32(s2);

                for (int j = 0; j < this.Count; j++)
                {
                    if (this[j]._tempID == id && this[j] is Switch)
                    {
                        AddConnectionLine(tid, j, gate, this[j].MidPoint);
                    }
                }
            }
        }


        //
        //Read from INI File
        //
        public void readINI(String ProjectPath)
        {
            // Fills the digit set that findNumber needs and calls ResetSetters on every device
            // before any line is applied, even when the file does not exist.
            _numbers = "0123456789".ToCharArray();
            foreach (Device item in this)
            {
                item.ResetSetters();
            }

            if (File.Exists(ProjectPath))
            {
                String[] lines = File.ReadAllLines(ProjectPath);
                foreach (Device item in this)
                {
                    item._tempSelected = false;
                }
                for (int i = 0; i < lines.Length; i++)
                {
                    processLine(lines[i].Trim());
                }
            }
        }

        public void processLine(String s)
        {
            String s1, s2;
            int tid = -1, Type = -1;


            s2 = "";
            // Only lines that begin with **. carry parameters; everything else is ignored.
            if (!s.StartsWith("**."))
                return;

            s1 = s.Substring(3);

            // The text after the prefix, still starting with the device number, is what the
            // matched device's ReadFromINI receives. For example, **.device_3.knxSide2.x=5; passes
            // 3.knxSide2.x=5; to device 3.
            if (s1.StartsWith("knxnetrouter_"))
            {
                tid = findNumber(s1, "knxnetrouter_");
                Type = Device.Type_KNXIPnetRouter;
                s2 = s1.Substring("knxnetrouter_".Length);
            }
            else if (s1.StartsWith("router_"))
            {
                tid = findNumber(s1, "router_");
                Type = Device.Type_KNXIPRouter;
                s2 = s1.Substring("router_".Length);
            }
            else if (s1.StartsWith("device_"))
            {
                tid = findNumber(s1, "device_");
                Type = Device.Type_KNXIPdevice;
                s2 = s1.Substring("device_".Length);
            }

            // A numbered line goes to the device with that number and type; lines with a wildcard
            // number or no device prefix reach the branch below.
            if (tid != -1)
            {
                foreach (Device item in this)
                {
                    if (item._tempID == tid && item.Type == Type && item is KNXDevice)
                    {
                        if (item is KNXIPDevice)
                            (item as KNXIPDevice).ReadFromINI(s2);
                        else if (item is KNXIPnetRouter)
                            (item as KNXIPnetRouter).ReadFromINI(s2);
                        else if (item is KNXIPRouter)
                            (item as KNXIPRouter).ReadFromINI(s2);
                    }
                }
            }
            else
            {
                // Wildcard and generic lines are offered, after the leading **., to every KNX
                // device, which decides in ReadFromINI whether the key applies.
                foreach (Device item in this)
                {
                    if (item is KNXDevice)
                        (item as KNXDevice).ReadFromINI(s1);
                }
            }
        }

        public int findNumber(String s, String deviceType)
        {

            // Returns -1 when the number position holds a wildcard; otherwise it returns the
            // leading number.
            String s1 = s.Substring(deviceType.Length);

            if (s1.StartsWith("*"))
                return -1;

            // Cuts at the last digit anywhere in the rest of the line, and StringToInt then stops
            // at the first non-digit. For example, 3.knxSide2.buffersize=5 is cut after the 5 and
            // read as 3. With no digit the cut is empty, and StringToInt throws on it.
            String s2 = s1.Substring(0, s1.LastIndexOfAny(_numbers) + 1);

            return StringToInt(s2);
        }

        public static int StringToInt(String s)
        {
            // Reads an optional leading minus and the digits that follow, skipping spaces and
            // stopping at the first other character. For example, 12a gives 12 and -7 gives -7. An
            // empty string throws IndexOutOfRangeException, and there is no range check on
            // overflow.
            int strLen = s.Length;
            int retVal = 0;

            int i = 0;
            int tmp = 0;
            bool isNegative = false;
            int startIndex = 0;

            if (s[0] == '-')
            {
                isNegative = true;
                startIndex = 1;
            }

            for (i = startIndex; i < strLen; i++)
            {

                if (s[i] == ' ')
                    continue;

                if (s[i] < '0' || s[i] > '9')
                {
                    break;
                }

                tmp = s[i] - '0';
                // At i == 0 retVal is still 0, so skipping the multiply there changes nothing.
                if (i > 0) retVal *= 10;
                retVal += tmp;
            }

            if (isNegative)
                retVal = -1 * retVal;

            return retVal;
        }

        public bool checkConnectivity()
        {
            // Assigns multicast groups first, ignoring the result; that call may move a device to
            // the front of the list. Then walks the links breadth-first from the first device and
            // returns true only if every device was reached. An empty list counts as connected.
            SetMulticastGroups();
            List<Device> itemList = new List<Device>();
            int index = 0;

            // The marks are cleared again because SetMulticastGroups used the same _tempSelected
            // flag.
            foreach (Device item in this)
            {
                item._tempSelected = false;
            }

            if (Count > 0)
            {
                itemList.Add(this[0]);
                itemList[0]._tempSelected = true;
                for (; index < itemList.Count; index++)
                {
                    foreach (Connection con in itemList[index].ConnectedToList)
                    {
                        Device d = con.GetPairedDevice(itemList[index]);
                        if (!d._tempSelected)
                        {
                            d._tempSelected = true;
                            itemList.Add(d);
                        }
                    }
                }

                // index ends at the number of devices reached, so equality with Count means no
                // device was left unreached.
                if (index == Count)
                    return true;

                return false;
            }
            return true;
        }

        public bool SetMulticastGroups()
        {
            // Clears all group numbers, then walks from a non-router device and numbers each
            // segment of devices and switches joined without a router between them. Each router
            // gate gets its own number. Returns false if fewer than two devices exist or if a
            // visited router has both gates in the same group.
            int index = 0;
            int multicastIndex = 0;
            long groupID;
            List<Device> checkList = new List<Device>();
            Device mainDevice;
            Device pairedDevice;

            foreach (Device item in this)
            {
                item._tempSelected = false;
            }
            foreach (Connection item in ConnectionList)
            {
                item.MulticastID = 0;
            }
            MulticastGroupIDs.Clear();

            // For example, device A, switch S, router R and device B in a chain: A opens group 1,
            // which stamps A-S and then S-R; R gives its free gate group 2; B is only marked. The
            // result is true with groups [1,2].
            if (Count > 1)
            {

                // Moves the first non-router to the front as the start device, which changes
                // indices for the rest of the program. If every device is a router, the loop runs
                // past the end and throws.
                while (this[index] is KNXIPRouter)
                {
                    index += 1;
                }
                if (index > 0)
                {
                    Device temp = this[index];
                    this.RemoveAt(index);
                    this.Insert(0, temp);
                }

                index = 0;
                checkList.Add(this[0]);
                // checkList grows while it is walked: switches are inserted right after the
                // current entry so a segment is finished first, and routers are appended to the
                // end.
                for (; index < checkList.Count; index++)
                {
                    mainDevice = checkList[index];
                    if (mainDevice is KNXIPRouter)
                    {
                        // Each router is read as having exactly two links, [0] and [1], one per
                        // gate; unnumbered gates get fresh group numbers.
                        if (mainDevice.ConnectedToList[0].MulticastID == 0 && mainDevice.ConnectedToList[1].MulticastID == 0)
                        {
                            multicastIndex += 1;
                            MulticastGroupIDs.Add(multicastIndex);
                            mainDevice.ConnectedToList[0].MulticastID = multicastIndex;
                            multicastIndex += 1;
                            MulticastGroupIDs.Add(multicastIndex);
                            mainDevice.ConnectedToList[1].MulticastID = multicastIndex;
                        }
                        else if (mainDevice.ConnectedToList[0].MulticastID == 0)
                        {
                            multicastIndex += 1;
                            MulticastGroupIDs.Add(multicastIndex);
                            mainDevice.ConnectedToList[0].MulticastID = multicastIndex;
                        }
                        else if (mainDevice.ConnectedToList[1].MulticastID == 0)
                        {
                            multicastIndex += 1;
                            MulticastGroupIDs.Add(multicastIndex);
                            mainDevice.ConnectedToList[1].MulticastID = multicastIndex;
                        }
                        else
                        {
                            // When both gates already have numbers, the walk stops here, and the
                            // result compares only this router's two gates.
                            if (mainDevice.ConnectedToList[1].MulticastID == mainDevice.ConnectedToList[0].MulticastID)
                                return false;
                            return true;
                        }

                        foreach (Connection connection in mainDevice.ConnectedToList)
                        {
                            pairedDevice = connection.GetPairedDevice(mainDevice);

                            // Only switches and routers are queued; end devices are marked but
                            // never processed, since their links are numbered from the other side.
                            if (pairedDevice is Switch || pairedDevice is KNXIPRouter)
                            {
                                if (!pairedDevice._tempSelected)
                                {
                                    checkList.Add(pairedDevice);
                                }
                            }
                            pairedDevice._tempSelected = true;
                        }
                        mainDevice._tempSelected = true;
                    }
                    else
                    {
                        // Only the start device is unmarked when processed, because every queued
                        // device was marked when first seen; the start device therefore opens a
                        // new group.
                        if (!mainDevice._tempSelected)
                        {
                            multicastIndex += 1;
                            groupID = multicastIndex;
                            MulticastGroupIDs.Add(multicastIndex);

                            mainDevice._tempSelected = true;
                        }
                        else
                        {
                            // A reached device takes the group of its last numbered link, which
                            // for a switch is the link it was reached through.
                            groupID = multicastIndex;
                            foreach (Connection con in mainDevice.ConnectedToList)
                            {
                                if (con.MulticastID != 0)
                                    groupID = con.MulticastID;
                            }

                        }
                        foreach (Connection connection in mainDevice.ConnectedToList)
                        {
                            connection.MulticastID = groupID;
                            pairedDevice = connection.GetPairedDevice(mainDevice);
                            if (pairedDevice is Switch || pairedDevice is KNXIPRouter)
                            {
                                if (!pairedDevice._tempSelected)
                                {
                                    // Inserting the switch right after the current entry keeps
                                    // numbering inside the same segment before any router opens a
                                    // new group.
                                    if (pairedDevice is Switch)
                                        checkList.Insert(index + 1, pairedDevice);
                                    else
                                        checkList.Add(pairedDevice);
                                }
                            }
                            pairedDevice._tempSelected = true;
                        }
                    }
                }
                // index has stepped one past the end, so the loop walks every visited entry
                // backwards and fails on any router whose two gates share a group.
                for (index--; index >= 0; index--)
                {
                    if (checkList[index] is KNXIPRouter)
                        if (checkList[index].ConnectedToList[0].MulticastID == checkList[index].ConnectedToList[1].MulticastID)
                            return false;

                }
                return true;
            }
            return false;
        }
    }
}
