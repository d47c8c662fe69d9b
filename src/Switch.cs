/*
 * A switch device that accepts up to 255 distinct connections and writes the same NED gate names
 * for each of them. Setting Position updates the base position and then the midpoint from the
 * shared symbol's size. Draw shows the symbol and the device ID when the position is in range.
 */
using System;
using System.Drawing;
using System.ComponentModel;

namespace SimulationSetup
{
    [Serializable]
    public class Switch : Device
    {
        /// <summary>
        /// Shared by all switches; the bitmap-taking constructor replaces it for every one.
        /// </summary>
        protected static Bitmap OriginalSymbol = WorkSpace.DrawSwitch();

        [Browsable(false)]
        public override  Point Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                // The base setter runs first, then the midpoint is set from this symbol's size.
                base.Position = value;
                midpoint.X = value.X + OriginalSymbol.Width / 2;
                midpoint.Y = value.Y + OriginalSymbol.Height / 2;
            }
        }

        public Switch(Device d)
            : base(d)
        {

            // The size is set before Position so the ID label in Draw uses this symbol's height.
            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;
            Position = d.Position;
            type = Type_SWITCH;
        }

        public Switch(Device d, Int64 idc)
            : base(d, idc)
        {
            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;
            Position = d.Position;
            type = Type_SWITCH;
        }

        public Switch(Point pos) : base(pos)
        {
            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;
            type = Type_SWITCH;

            AssignNewId();

            Position = pos;          

        }


        public Switch(Bitmap pic, Point pos, int type, Int64 idc) : base(pic, pos, type, idc)
        {
            OriginalSymbol = pic;

            AssignNewId();

            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;

            Position = pos;          
            this.type = Type_SWITCH;

        }


        public override Device CreateNewCopy()
        {
            Switch dev = new Switch(this, 1) ;
            return dev;
        }

        #region Connection
        public override bool ConnectWith(Connection connection)
        {
            // Rejects a connection once 255 are held, or when one with the same ID (the same pair
            // of devices) is already present.
            if (connectedToList.Count < 255)
            {
                foreach (Connection c in connectedToList)
                {
                    if (c.ID == connection.ID) return false;
                }
                connectedToList.Add(connection);
              
                isConnected = true;
                if (connectedToList.Count == 255)
                {
                    fullyConnected = false;
                }
                return true;
            }
            return false;
        }

        #endregion

        public override string ToString()
        {
            return "Switch";
        }

        public override string ToStringNEDout(Connection c)
        {
            // In NED, out++ takes the next free index of the gate vector, so every connection can
            // use this same string.
            return "switch_"+_tempID.ToString() + ".out++";

        }

        public override string ToStringNEDin(Connection c)
        {
            // Same single gate vector for incoming links.
            return "switch_" +_tempID.ToString() + ".in++";
        }

        #region Draw

        public override void Draw(Graphics g)
        {

            // Drawn only when the position is greater than -42 on both axes.
            if (Position.X > -42 && Position.Y > -42)
            {              

                OriginalSymbol.SetResolution(g.DpiX, g.DpiY);
                g.DrawImageUnscaled(OriginalSymbol, Position);
                // The ID label sits at half of Height, which the constructors take from the
                // symbol.
                g.DrawString(ID.ToString(), myFont, Brushes.Black, Position.X + 5, Position.Y + this.Height / 2);
            }
        }
        #endregion



    }
}
