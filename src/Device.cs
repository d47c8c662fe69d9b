using System.ComponentModel;

namespace SimulationSetup
{
    using System.Collections.Generic;
    using System;
    using System.Drawing;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;

    /// <summary>
    /// contains all common interface methodes and variables for all devices
    /// </summary>
    [Serializable()]
    public abstract class Device : ICloneable
    {
        #region AttributesAndVariables

        public const int Type_KNXIPdevice = 1;
        public const int Type_KNXIPRouter = 2;
        public const int Type_KNXIPnetRouter = 3;
        public const int Type_SWITCH = 4;
       
        public const string StringKNXIPDevice = "device_";
        public const string StringKNXIPRouter = "router_";
        public const string StringKNXnetIPRouter = "knxnetrouter_";

        public bool _tempSelected;
        public uint _tempID;

        /// <summary>
        /// tells whether the id property has been set or not = set with value from file or else calculated otherwise
        /// </summary>
         
        protected bool[] setters;
        /// <summary>
        /// Temp index for the hashtable
        /// </summary>
        protected int tempIndex;
        
        /// <summary>
        /// Shared by every device type; ResetIdCounter sets it back to 0 so the next device made
        /// with AssignNewId gets id 1.
        /// </summary>
        protected static long idcounter=0;
        protected static Font myFont = new Font(FontFamily.GenericSerif, 11, FontStyle.Regular);
        protected static Font smallFont = new Font(FontFamily.GenericSerif, 9, FontStyle.Regular);
        protected static Pen pencil = new Pen(Color.Black, 1);

        protected Point position;
        protected Point midpoint;
      
        protected int _width;  // width of the Symbol
        protected int _height; // heigh of the Symbol
        protected int type;
        protected bool selected;
        protected long id=0;
        protected bool fullyConnected;
        protected bool isConnected;
        protected List<Connection> connectedToList; // stores every ID of the Connection object that's sticking to this device.
        protected static System.Drawing.Bitmap OriginalSymbol;
    
        #endregion

        /// <summary>
        /// Draws this device per methode
        /// </summary>
        /// <param name="g"></param>
        public abstract void Draw(Graphics g);
        /// <summary>
        /// abstract methode for creating a new copy of the device
        /// </summary>
        /// <returns></returns>
        public abstract Device CreateNewCopy();
        /// <summary>
        /// get the name of the inGate for the NED-File
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public abstract string ToStringNEDout(Connection c);
        /// <summary>
        /// get the name of the outGate for the NED-File
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public abstract string ToStringNEDin(Connection c);

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public Device() 
        {
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="d"></param>
        public Device(Device d)
        {
            // Sixteen flags, one per property that can be read from an INI file; the index of a
            // flag is fixed by the reader that uses it.
            setters = new bool[16];
            midpoint = new Point(d.MidPoint.X, d.MidPoint.Y);
            position = new Point(d.Position.X, d.Position.Y);
            type = d.type;
            selected = d.Selected;
            // Keeps the source's id, so the copy and the original share one ID.
            id = d.id;
            connectedToList = new List<Connection>();
        }

        /// <summary>
        /// Copy Constructor with new id
        /// </summary>
        /// <param name="d"></param>
        /// <param name="idc"></param>
        public Device(Device d, long idc)
        {
            
            setters = new bool[16];
            midpoint = new Point(d.MidPoint.X, d.MidPoint.Y);
            position = new Point(d.Position.X, d.Position.Y);
            type = d.type;
            selected = d.Selected;
            // The idc argument is ignored; the new id comes from the shared static counter, so ids
            // go on rising across all devices.
            idcounter++;
            id = idcounter;
            connectedToList = new List<Connection>();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pos"></param>
        public Device(Point pos)
        {
            setters = new bool[16];
            position = new Point(pos.X, pos.Y);
            connectedToList = new List<Connection>();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pic"></param>
        /// <param name="pos"></param>
        /// <param name="type"></param>
        public Device(Bitmap pic, Point pos, int type, long idc)
        {
            setters = new bool[16];
            position = new Point(pos.X, pos.Y);
            this.type = type;
            // The midpoint is taken from the bitmap size, because _width and _height are not set
            // yet at this point.
            midpoint = new Point(pos.X + (pic.Width / 2), pos.Y + (pic.Height / 2));
            connectedToList = new List<Connection>();
        }
        #endregion

        /// <summary>
        /// Adds the id to the device.
        /// </summary>
        protected void addid(ref Bitmap b)
        {
            System.Drawing.Graphics graphicsHandle = System.Drawing.Graphics.FromImage(b);

            graphicsHandle.DrawString(this.id.ToString(), myFont, Brushes.Black, 5, (Height / 2));
            graphicsHandle.Dispose();
        }

        /// <summary>
        /// Gives the device the next id from the shared counter.
        /// </summary>
        protected void AssignNewId()
        {
           // Pre-increment, so the first id handed out after a reset is 1, never 0.
           this.id = ++idcounter; 
        }

        /// <summary>
        /// updates the image of the device
        /// </summary>
        public virtual void UpdateSymbol() {}

        /// <summary>
        /// Returns all Connected Devices
        /// </summary>
        [ReadOnly(true), Browsable(false), Category("Screen")]
        public List<Connection> ConnectedToList
        {
            get { return this.connectedToList; }
            set { connectedToList = value; }
        }

        /// <summary>
        /// Returns whether this Device is selected (clicked on).
        /// </summary>
        [Browsable(false)]
        public bool Selected
        {
            get { return this.selected; }
            set { this.selected = value; }
        }

        /// <summary>
        /// If Browsable(true) this gives the user the possibility to edit the Tempindex
        /// of the Device. 
        /// </summary>
        [Browsable(true), Category("Screen")]
        public int TempIndex
        {
            get { return this.tempIndex; }
            set { this.tempIndex = value; }
        }

        /// <summary>
        /// Sets or returns the Device's position.
        /// </summary>
        [Browsable(false), Category("Screen")]
        public virtual Point Position
        {
            get { return this.position; }
            set 
            {
                this.position = value;
                // The midpoint depends on _width and _height, so they must be set before Position
                // is assigned; otherwise the midpoint equals the position.
                midpoint.X = value.X + (_width / 2);
                midpoint.Y = value.Y + (_height / 2);
            }
        }

        /// <summary>
        /// Returns the Device's PositionX.
        /// </summary>
        [Browsable(true), Category("Screen")]
        public int PositionX
        {
            get { return this.position.X; }
            set 
            {
                // Keeps the offset from corner to midpoint: it is worked out from the old
                // position, so the midpoint must change before position.X does.
                midpoint.X = value + (midpoint.X - position.X);
                this.position.X = value; 
            }
        }

        /// <summary>
        /// Returns the Device's PositionY.
        /// </summary>
        [Browsable(true), Category("Screen")]
        public int PositionY
        {
            get { return this.position.Y; }
            set 
            {
                // Same order as PositionX: the offset uses the old position.Y, so it must be read
                // before position.Y changes.
                midpoint.Y = value + (midpoint.Y - position.Y);
                this.position.Y = value; 
            }
        }

        /// <summary>
        /// Returns the midpoint of the device.
        /// </summary>
        [Browsable(false)]
        public System.Drawing.Point MidPoint
        {
            get { return this.midpoint; }
        }

        /// <summary>
        /// Returns the Symbol's width.
        /// <returns></returns>
        /// </summary>
        [Browsable(false)]
        public int Width
        {
            get { return this._width; }
        }

        /// <summary>
        /// Returns the Symbol's height.
        /// <returns></returns>
        /// </summary>
        [Browsable(false)]
        public int Height
        {
            get { return this._height; }
        }

        /// <summary>
        /// Sets or gets the device's type.
        /// </summary>
        [Browsable(false), Category("Screen")]
        public int Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        /// <summary>
        /// Returns the device's ID.
        /// </summary>
        [Browsable(true), Category("Screen")]
        public long ID
        {
            get { return this.id; }
        }

        /// <summary>
        /// Set and can get if device can have a connection n.
        /// <returns>Returns n.</returns>
        /// </summary>
        [Browsable(true), Category("Screen")]
        public bool FullyConnected
        {
            get { return fullyConnected; }
        }

         /// <summary>
        /// Set and can get if device is connected.
        /// <returns>Returns n.</returns>
        /// </summary>
        [Browsable(true), Category("Screen")]
        public bool IsConnected
        {
            get { return isConnected; }
        }

        /// <summary>
        /// Drag device to new position.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void Drag(int x, int y)
        {
            // Drag adds a delta (x, y), not an absolute point; position and midpoint move
            // together, so their offset stays the same.
            position.X = position.X + x;
            position.Y = position.Y + y;

            midpoint.X = midpoint.X + x;
            midpoint.Y = midpoint.Y + y;
        }


        /// <summary>
        /// Reset the id counter to 0.
        /// </summary>
        public static void ResetIdCounter()
        {
            idcounter = 0L;
        }

        /// <summary>
        /// Called if copy or cut is pressed or if device should be not deleted.
        /// </summary>
        /// <returns></returns>
        public object Clone() 
        {  
            // Deep copy through binary serialization, so every object reachable from this device
            // has to be serializable, including the connections and their devices.
            BinaryFormatter BF = new BinaryFormatter();  
            MemoryStream memStream = new MemoryStream();  
            BF.Serialize(memStream, this);  
            memStream.Position = 0;  
            return BF.Deserialize(memStream);  
        } 

        /// <summary>
        /// Connects this device with the connection
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="pClick"></param>
        /// <returns></returns>
        public virtual  bool ConnectWith(Connection connection, Point pClick)
        {
            return ConnectWith(connection);
        }

        /// <summary>
        /// Connects this device with the connection
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public virtual bool ConnectWith(Connection connection)
        {
            // A plain device takes at most one connection; a second call returns false and leaves
            // the list as it is.
            if (connectedToList.Count < 1)
            {
                connectedToList.Add(connection);
                fullyConnected = true;
                isConnected = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes one of the connections
        /// </summary>
        public virtual void DeleteOneConnection(long d_id)
        {
            // Removes every connection with that ID; the device counts as unconnected only once
            // the list is empty.
            connectedToList.RemoveAll(item => item.ID == d_id);
            if(connectedToList.Count == 0)
            {
                fullyConnected = false;
                isConnected = false;
            }
        }

        /// <summary>
        /// Mean that all connections have to be deleted.
        /// </summary>
        virtual public void DeleteAllConnections()
        {
            // Each connection is also removed from the device at its other end. The list itself is
            // cleared only after the loop, so it does not change while it is being walked.
            foreach (Connection g in connectedToList)
            {
                g.Delete();
                // Compares the raw field with ID to find which end is this device; the other end
                // is told to drop the connection.
                if (g.D1.id == this.ID)
                {
                    g.D2.DeleteOneConnection(g.ID);
                }
                else
                {
                    g.D1.DeleteOneConnection(g.ID);
                }
            }

            connectedToList.Clear();

            fullyConnected = false;
            isConnected = false;
        }

         /// <summary>
        /// Returns the point where the connection starts if get actually starts at the middle of an device.
        /// </summary>
        /// <returns>Point where the connection starts.</returns>
        public virtual System.Drawing.Point GetConnectionPoint(Connection c)
        {
            return MidPoint;
        }

        /// <summary>
        /// Returns the point where a connection to the given point starts.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public virtual System.Drawing.Point GetConnectionPoint(System.Drawing.Point p)
        {
            return MidPoint;
        }

        public virtual void FlipConnection() 
        {
            // Do nothing here for normal device.
        }

        /// <summary>
        /// Makes another device look like this one.
        /// </summary>
        /// <param name="d"></param>
        public virtual void Equalize(Device d)
        {
            // Only the position is copied here; subclasses copy their own settings.
            Position = d.Position;
        }


        /// <summary>
        /// Resets all set state of the device (used when importing a file)
        /// </summary>
        public virtual void ResetSetters()
        { 
            // Clears every "already set" flag, so the next INI import may overwrite each value
            // again.
            for (int i = 0; i < setters.Length; i++) 
            {
                setters[i] = false;
            } 
        }  
    }
}
