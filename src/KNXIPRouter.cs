/*
 * A two-sided router device for the canvas that holds at most one connection on each half of its
 * symbol. A click above the midpoint attaches a connection to the upper gate and a click below it
 * attaches to the lower gate. The gate fields then decide where the line meets the symbol, which
 * NED gate name is written and where a yellow mark is drawn. A second group address table serves
 * side two and is saved and loaded as its own XML section after the base device's data.
 * FlipConnection swaps the gates and their labels together, so each label stays with the
 * connection it names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms;

namespace SimulationSetup
{
    [Serializable]
    public class KNXIPRouter : KNXDevice
    {
        /// <summary>
        /// Shared by every router: the bitmap-taking constructor replaces it for all instances, and
        /// its size sets _width and _height.
        /// </summary>
        protected static Bitmap OriginalSymbol = WorkSpace.DrawRouter();
        /// <summary>
        /// Group address table for side two, kept apart from the base table.
        /// </summary>
        protected List<string> _routingTable2;
        private static SolidBrush gateMarkBrush = new SolidBrush(Color.Yellow);
        /// <summary>
        /// Indexed by gate1LabelIndex and gate2LabelIndex, so those fields must stay 0 or 1.
        /// </summary>
        private string[] GateLabels = new string[] { " I", "II" };
        /// <summary>
        /// Gate1 holds the connection on the upper half and Gate2 the one on the lower half; both
        /// stay null until ConnectWith fills them.
        /// </summary>
        private Connection Gate1;
        private Connection Gate2;
        /// <summary>
        /// gate1LabelIndex and gate2LabelIndex pick the label drawn for each half; they start as 0
        /// and 1 and are only swapped by FlipConnection, so they never go out of the label array's
        /// range.
        /// </summary>
        private uint gate1LabelIndex;
        private uint gate2LabelIndex = 1;

        public KNXIPRouter()
        {
            _routingTable2 = new List<string>();
            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;

            type = Type_KNXIPRouter;
        }


        public KNXIPRouter(KNXIPRouter d)
            : base(d)
        {
            _routingTable2 = new List<string>();
            // The copy gets its own list holding the same addresses, so later edits to one
            // router's side-two table do not show in the other.
            _routingTable2.AddRange(d.GroupAddressTable2);

            this.Equalize(d);

            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;
            // Set after the size, so the Position setter computes the midpoint from this symbol's
            // width and height.
            Position = d.Position;
            type = Type_KNXIPRouter;
        }


        public KNXIPRouter(KNXIPRouter d, Int64 idc)
            : base(d, idc)
        {
            _routingTable2 = new List<string>();
            _routingTable2.AddRange(d.GroupAddressTable2);

            this.Equalize(d);

            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;
            Position = d.Position;
            type = Type_KNXIPRouter;
        }

        public KNXIPRouter(Point pos) : base(pos)
        {
            type = Type_KNXIPRouter;

            // Called before the size is set, so anything AssignNewId reads from _width or _height still
            // holds the base constructor's values.
            AssignNewId();
            _routingTable2 = new List<string>();
            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;
            Position = pos;
            type = Type_KNXIPRouter;
        }

        public KNXIPRouter(Bitmap pic, Point pos, int type, Int64 idc)
            : base(pic, pos, type, idc)
        {

            // Assigning the static symbol changes the picture, and the size taken from it, for
            // every KNXIPRouter, not only this one.
            OriginalSymbol = pic;

            AssignNewId();

            // Each side starts with one group address of its own.
            _routingTable.Add("1/1/4");
            _routingTable2 = new List<string>();
            _routingTable2.Add("1/1/5");


            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;
            Position = pos;
            this.type = Type_KNXIPRouter;
        }


        [Category("Screen")]
        [Browsable(false)]
        public override Point Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
                // The midpoint's Y splits the upper and lower halves for ConnectWith and
                // GetConnectionPoint; for example, position (100, 100) with height 40 gives
                // midpoint Y 120.
                midpoint.X = value.X + _width / 2;
                midpoint.Y = value.Y + _height / 2;
            }
        }

        [Category("Flow Control Side 2")]
        [Editor(typeof(UIRoutingTableEditor), typeof(UITypeEditor))]
        [MergableProperty(true)]
        [Browsable(true)]
        [Description("set group address table for side 2")]
        public List<string> GroupAddressTable2
        {
            get
            {
                return _routingTable2;
            }
            set
            {
                // A null value is ignored and the current table is kept.
                if (value != null) _routingTable2 = value;
            }
        }


        public override Device CreateNewCopy()
        {
            // The copy starts with no connections, and its gates are null because the copying
            // constructor does not set them.
            KNXIPRouter dev = new KNXIPRouter(this, 1) ;
            dev.ConnectedToList = new List<Connection>();
            return dev;
        }

        public override bool ConnectWith(Connection connection, Point pClick)
        {
            // Rejects a third connection, a second connection with the same ID (the same pair of
            // devices) and a connection to a half whose gate is taken. With midpoint Y 120, a
            // click at Y 115 goes to Gate1 and a click at Y 120 or below goes to Gate2.
            if (connectedToList.Count < 2)
            {
                foreach (Connection c in connectedToList)
                {
                    if(c.ID == connection.ID) return false;
                }
                if (pClick.Y < MidPoint.Y)
                {
                    if (Gate1 != null) return false;
                    Gate1 = connection;
                }
                else
                {
                    if (Gate2 != null) return false;
                    Gate2 = connection;
                }

                connectedToList.Add(connection);
                isConnected = true;

                // Only when both gates are in use does the router count as full.
                if (connectedToList.Count == 2)
                {
                    fullyConnected = true;
                }
                return true;
            }
            return false;
        }

        public override void DeleteAllConnections()
        {
            base.DeleteAllConnections();
            // Freeing both gates lets ConnectWith fill them again.
            Gate1 = null; Gate2 = null;
            UpdateSymbol();
        }

        public override void DeleteOneConnection(Int64 d_id)
        {
            // Removed by connection ID; a gate with that ID is freed so its half can be connected
            // again.
            connectedToList.RemoveAll(item => item.ID == d_id);
            if (Gate1 != null && Gate1.ID == d_id) Gate1 = null;
            if (Gate2 != null && Gate2.ID == d_id) Gate2 = null;
            // With one connection left the router is still connected but no longer full; with none
            // left it is unconnected.
            if (connectedToList.Count < 2)
            {
                fullyConnected = false;
                if(connectedToList.Count >0) isConnected = true;
                else isConnected = false;
            }

        }

        public override Point GetConnectionPoint(Point p)
        {
            // Returns a point a quarter of the height above or below the midpoint. With midpoint Y
            // 120 and height 40, that is Y 110 for the upper half and Y 130 for the lower half.
            if (p.Y < MidPoint.Y)
            {
                Point m = MidPoint;
                return new Point(m.X, (int)(MidPoint.Y - Height / 4f));
            }
            else
            {
                Point m = MidPoint;
                return new Point(m.X, (int)(MidPoint.Y + Height / 4f));
            }
        }

        public override Point GetConnectionPoint(Connection c)
        {
            // Only Gate1 gets the upper point; Gate2, any other connection, or any connection
            // while Gate1 is null gets the lower point.
            if (Gate1 != null)
            {
                if (Gate1.ID == c.ID)
                {
                    Point m = MidPoint;
                    return new Point(m.X, (int)(MidPoint.Y - Height / 4f));
                }
            }


            {
                Point m = MidPoint;
                return new Point(m.X, (int)(MidPoint.Y + Height / 4f));
            }

        }


        /// <summary>
        /// The connections move to the other half's point, and the swapped label indexes keep each
        /// label drawn beside the connection it named.
        /// </summary>
        public override void FlipConnection()
        {
            Connection c = Gate1;
            Gate1 = Gate2;
            Gate2 = c;
            uint i = gate1LabelIndex;
            gate1LabelIndex = gate2LabelIndex;
            gate2LabelIndex = i;
        }


        public override string ToString()
        {
            return "KNXIPRouter";
        }

        public override void Equalize(KNXDevice d)
        {
            base.Equalize(d);
        }

        public override string ToStringNEDout(Connection c)
        {
            // Compared by reference, so only the Gate1 object itself gets out1; every other
            // connection gets out2.
            if (c == Gate1)
                return StringKNXIPRouter + _tempID.ToString() + ".out1++";
            else
                return StringKNXIPRouter + _tempID.ToString() + ".out2++";

        }

        public override string ToStringNEDin(Connection c)
        {
            // Same choice as ToStringNEDout, giving in1 for Gate1 and in2 otherwise.
            if (c == Gate1)
                return StringKNXIPRouter + _tempID.ToString() + ".in1++";
            else
                return StringKNXIPRouter + _tempID.ToString() + ".in2++";
        }

        /// <summary>
        /// Gate1 must be connected; while it is null this call throws NullReferenceException.
        /// </summary>
        public Int64 MulticastIDOnGate1()
        {
            return Gate1.MulticastID;
        }

        public Int64 MulticastIDOnGate2()
        {
            return Gate2.MulticastID;
        }


        #region XMLfunktionen
        public override void WriteToXML(XmlDocument doc, XmlNode xn)
        {
            base.WriteToXML(doc, xn);


            // Side-two addresses go into a routingTable2 element with one address child per entry.
            XmlNode section = doc.CreateNode(XmlNodeType.Element, "routingTable2", "");
            xn.AppendChild(section);
            foreach (string s in this.GroupAddressTable2)
            {
                XmlElement ele_new = doc.CreateElement("address");
                XmlText txt_new = doc.CreateTextNode(s);
                ele_new.AppendChild(txt_new);
                section.AppendChild(ele_new);
            }
        }

        public override void ReadFromXML(XmlNode xn)
        {
            base.ReadFromXML(xn);

            // Each child's text is appended to the current side-two list, so entries already in it
            // remain.
            foreach (XmlNode xn_add in xn.SelectSingleNode("routingTable2"))
            {
                _routingTable2.Add(xn_add.InnerText);
            }
        }
        #endregion

        #region Drawing

        public override void Draw(Graphics g)
        {
            // Drawn only when the position is greater than -42 on both axes.
            if (Position.X > -42 && Position.Y > -42)
            {                
                // Matching the bitmap's resolution to the device lets DrawImageUnscaled draw it at
                // its pixel size.
                OriginalSymbol.SetResolution(g.DpiX, g.DpiY);
                g.DrawImageUnscaled(OriginalSymbol, Position);
                g.DrawString(ID.ToString(), myFont, Brushes.Black, Position.X + 5, Position.Y + OriginalSymbol.Height / 2);
                // Dividing line between the two halves at mid height.
                g.DrawLine(pencil, Position.X + 2, Position.Y + _height / 2, Position.X + _width - 2, Position.Y + _height / 2);
                // Labels come from GateLabels through the label indexes, which FlipConnection
                // swaps.
                g.DrawString(GateLabels[gate1LabelIndex], smallFont, Brushes.Yellow, Position.X + 26, Position.Y + OriginalSymbol.Height / 7);
                g.DrawString(GateLabels[gate2LabelIndex], smallFont, Brushes.Yellow, Position.X + 26, Position.Y + 2 + OriginalSymbol.Height / 2);
                // A 4-pixel yellow dot marks an occupied gate: a quarter of the way down for Gate1
                // and three quarters for Gate2.
                if (Gate1 != null) g.FillEllipse(gateMarkBrush, Position.X + OriginalSymbol.Width / 2 - 2, Position.Y + (OriginalSymbol.Height) / 4f - 2, 4, 4);
                if (Gate2 != null) g.FillEllipse(gateMarkBrush, Position.X + OriginalSymbol.Width / 2 - 2, Position.Y + (3f * (OriginalSymbol.Height)) / 4f - 2, 4, 4);
            }

        }
        #endregion
    }
}
