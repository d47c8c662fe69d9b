using System.ComponentModel;
using System.Drawing;
using System.Xml;

namespace SimulationSetup
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// contains all common interface methodes and methodes for the KNX-Device
    /// </summary>
    [Serializable()]
    public class KNXIPDevice : KNXDevice
    {
        #region AttributesAndVariables
        /// <summary>
        /// One static bitmap is shared by all instances; the constructor that takes a bitmap
        /// replaces it for every device.
        /// </summary>
        protected static System.Drawing.Bitmap OriginalSymbol = WorkSpace.DrawDevice();
        protected UInt32 _numberOfDevices = 1;
        protected UInt32 _packagesPerTime = 50;
        protected float _timeUnit = 1;
        protected bool _messageDistribution = true;
        #endregion

        #region Constructors

        /// <summary>
        /// Default-Constructor
        /// </summary>
        public KNXIPDevice()
            : base()
        {
            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;
            this.type = Type_KNXIPdevice;
        }

        /// <summary>
        /// Copy-Constructor, equalizes the devices but doesn't change the ID
        /// </summary>
        /// <param name="d">KNXIPDevice object which will be copied</param>
        public KNXIPDevice(KNXIPDevice d)
            : base(d)
        {
            // Equalize runs inside the constructor and copies the settings of d; the routing table
            // was already copied by the base constructor.
            Equalize(d);
            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;
            this.Position = d.Position;
            this.type = Type_KNXIPdevice;
        }

        /// <summary>
        /// Copy-Constructor, equalizes the devices and generates a new ID
        /// </summary>
        /// <param name="d">KNXIPDevice object which will be copied</param>
        public KNXIPDevice(KNXIPDevice d, long idc)
            : base(d, idc)
        {
            Equalize(d);
            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;
            this.Position = d.Position;
            this.type = Type_KNXIPdevice;
        }

        /// <summary>
        /// 2nd Default-Constructor...
        /// </summary>
        /// <param name="pos">Position where the device should be initialized</param>
        public KNXIPDevice(Point pos)
            : base(pos)
        {
            AssignNewId();
            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;
            this.Position = pos;
            this.type = Type_KNXIPdevice;
        }

        /// <summary>
        /// The one and only normal constructor...
        /// </summary>
        /// <param name="pic">Picture Symbol of device</param>
        /// <param name="pos">Position of the device</param>
        /// <param name="type">Device-Type of the device</param>
        public KNXIPDevice(Bitmap pic, Point pos, int type, long idc, UInt32 numberOfDevices)
            : base(pic, pos, type, idc)
        {
            _numberOfDevices = numberOfDevices;
            OriginalSymbol = pic;
            AssignNewId();
            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;
            this.Position = pos;
            this.type = Type_KNXIPdevice;
        }
        #endregion

        /// <summary>
        /// creates a new device with the same properties
        /// </summary>
        /// <returns></returns>
        public override Device CreateNewCopy()
        {
            // The 1 is passed only to pick the constructor that gives a new id; its value is not
            // used.
            KNXIPDevice dev = new KNXIPDevice(this, 1);
            dev.ConnectedToList = new List<Connection>();
            return dev;
        }

        /// <summary>
        /// returns the name of the device
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "KNXIPDevice";
        }

        /// <summary>
        /// sets the following parameters of d (calling device) equal to the ones of d
        /// </summary>
        /// <param name="d"></param>
        public override void Equalize(KNXDevice d)
        { 
            base.Equalize(d);
            // Throws a NullReferenceException if d is a KNXDevice that is not a KNXIPDevice.
            KNXIPDevice dev = d as KNXIPDevice;
            this._numberOfDevices = dev.NumberofDevices;
            this._packagesPerTime = dev.PackagesPerTime;
            this._timeUnit = dev.TimeUnit;
            this._messageDistribution = dev.MessageDistribution;
        }

        #region interfaceSettings
        /// <summary>
        /// returns the name of the outgate for NED files
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public override string ToStringNEDout(Connection c)
        {
            // Uses _tempID, which must be set before the network description is written. The "++"
            // adds a new gate to the gate vector for each connection.
            return Device.StringKNXIPDevice + (_tempID).ToString() + ".out1++"; 
        }

        /// <summary>
        /// returns the name of the ingate for NED files
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public override string ToStringNEDin(Connection c)
        {
            return Device.StringKNXIPDevice + (_tempID).ToString() + ".in1++"; 
        }
        #endregion

        #region Read/Write to XML or Simulation File
        /// <summary>
        /// Write Contents of the class to an xml file.
        /// </summary>
        /// <param name="doc">xml document</param>
        /// <param name="xn">node where the device is deposited</param>
        public override void WriteToXML(XmlDocument doc, XmlNode xn)
        {
            base.WriteToXML(doc, xn);
            
            XmlElement xe;
            XmlText xt;

            xe = doc.CreateElement("packagesPerTime");
            xt = doc.CreateTextNode(_packagesPerTime.ToString());
            xe.AppendChild(xt);
            xn.AppendChild(xe);

            xe = doc.CreateElement("timeUnit");
            xt = doc.CreateTextNode(XmlConvert.ToString(_timeUnit));
            xe.AppendChild(xt);
            xn.AppendChild(xe);

            xe = doc.CreateElement("messageDistribution");
            xt = doc.CreateTextNode(_messageDistribution.ToString().ToLower());
            xe.AppendChild(xt);
            xn.AppendChild(xe); 
        }

        /// <summary>
        /// Read Contents of the class from an xml file.
        /// </summary>
        /// <param name="xn">node where the device is deposited</param>
        public override void ReadFromXML(XmlNode xn)
        {
            base.ReadFromXML(xn);

            // Math.Abs turns a negative value into a positive one before it is cast to UInt32.
            _packagesPerTime = (UInt32)Math.Abs(XmlConvert.ToInt32(xn.SelectSingleNode("packagesPerTime").InnerText));
            _timeUnit = (float)XmlConvert.ToDouble(xn.SelectSingleNode("timeUnit").InnerText);
            _messageDistribution= XmlConvert.ToBoolean(xn.SelectSingleNode("messageDistribution").InnerText);
        }

        /// <summary>
        /// Relevant text from the ini file for an knxipdevice lies between "knxSide1" and "knxSide2" .
        /// From the ini file only reading from side 1 is allowed. 
        /// </summary>
        /// <param name="s"></param>
        public override void ReadFromINI(string s)
        { 
            // These three keys are read only from knxSide2 lines, the lines the base class skips.
            base.ReadFromINI(s);
            if (s.Contains("knxSide2"))
            {
                if (s.Contains("timeUnit"))
                {
                    if (!setters[10])
                        this.TimeUnit = (float)GetValueFromString(s);
                    setters[10] = true;
                }
                else if (s.Contains("messageDistribution"))
                {
                    if (!setters[11])
                    {
                        // Any value other than 1, zero included, sets uniform mode (false).
                        if ((uint)GetValueFromString(s) == 1)
                            this.MessageDistribution = true;
                        else this.MessageDistribution = false;
                    }
                    setters[11] = true;
                }
                else if (s.Contains("packagesPerTime"))
                {
                    if (!setters[12])
                        this.PackagesPerTime = (uint)GetValueFromString(s);
                    setters[12] = true;
                }
            }
        }
        #endregion

        #region PublicProperties
        /// <summary>
        /// Get or sets the number of devices
        /// </summary>
        [Description("Sets the number of same devices"), Browsable(false), Category("Screen")]
        public uint NumberofDevices
        {
            get { return this._numberOfDevices; }
            set { this._numberOfDevices = value;}
        }

        /// <summary>
        /// Gives the average number of telegrams per time unit
        /// </summary>
        [Browsable(true), Description("[natural number] defines the number of packages per time (time is specified by the parameter TimeUnit) (e.g.: 50packages/s - packagesPerTime=50)"),
        Category("KNXIP Device")]
        public UInt32 PackagesPerTime
        {
            get { return _packagesPerTime; }
            set { _packagesPerTime = value; }
        }

        /// <summary>
        /// Gives the time unit
        /// </summary>
        [Browsable(true), Description("[seconds] defines the time which is used for PackagesPerTime parameter"),
        Category("KNXIP Device")]
        public float TimeUnit
        {
            get { return _timeUnit; }
            set { _timeUnit = value; }
        }

        /// <summary>
        /// default value: true
        /// </summary>
        [Browsable(true), Description("true: peakmode -all messages are sent as fast as possible \nfalse: uniformmode - all messages are sent uniform "),
        Category("KNXIP Device")]
        public bool MessageDistribution
        {
            get { return _messageDistribution; }
            set { _messageDistribution = value; }
        }

        /// <summary>
        /// default value: true
        /// </summary>
        [Browsable(false), Description("true: peakmode -all messages are sent as fast as possible \nfalse: uniformmode - all messages are sent uniform "),
        Category("KNXIP Device")]
        public int MessageDistributionAsNumber
        {
            get
            {
                //bool== > int
                if (_messageDistribution == true)
                    return 1;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Returns or sets the Device's position.
        /// </summary>
        [Browsable(false), Category("Screen")]
        public override Point Position
        {
            get { return this.position; }
            set
            {
                this.position = value;
                // Uses the shared bitmap's size instead of _width and _height, so the midpoint
                // follows the current symbol.
                midpoint.X = value.X + (OriginalSymbol.Width / 2);
                midpoint.Y = value.Y + (OriginalSymbol.Height / 2);
            }
        }

        #endregion

        /// <summary>
        /// Draws the device symbol together with its ID.
        /// </summary>
        /// <param name="g"></param>
        public override void Draw(Graphics g)
        {
            // Prüfung ob auch wirklich alle auf der Zeichenfläche sind
            if (Position.X > -42)
            {
                // Devices whose corner is at -42 or less on either axis are not drawn.
                if (Position.Y > -42)
                {
                    // Sets the bitmap to the target's DPI, so that DrawImageUnscaled draws it at
                    // its pixel size.
                    OriginalSymbol.SetResolution(g.DpiX, g.DpiY);

                    g.DrawImageUnscaled(OriginalSymbol, this.Position);
                    g.DrawString(ID.ToString(), myFont, System.Drawing.Brushes.Black, (Position.X + 5), (Position.Y + OriginalSymbol.Height / 2));
                }
            }
        }
    }
}
