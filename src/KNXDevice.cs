/*
 * Adds flow-control settings and a list of group address strings to the abstract Device, each
 * shown as a property in the property grid. Values reach a device in three ways: Equalize copies
 * them from another device, WriteToXML and ReadFromXML store and load them as named child elements
 * of a device node, and ReadFromINI takes them from INI text one line at a time. The INI path
 * marks each parameter it sets in the inherited setters array, so the first value read for a
 * parameter wins until ResetSetters clears the marks.
 */
using System.ComponentModel;
using System.Globalization;
using System.Drawing;
using System.Xml;

namespace SimulationSetup
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Drawing.Design;
    
    /// <summary>
    /// contains all common methodes and parameters for all KNXIP-Devices
    /// </summary>
    [Serializable()]
    public abstract class KNXDevice : Device
    {
        #region AttributesAndVariables

        /// <summary>
        /// Group address strings, exposed as GroupAddressTable and written to XML under
        /// routingTable1. Constructors that take a position start the list with two default
        /// addresses; the others start it empty or fill it with the source device's entries.
        /// </summary>
        protected List<string> _routingTable;
        /// <summary>
        /// These defaults apply until a property setter, Equalize, ReadFromXML or ReadFromINI
        /// replaces them. Setters store values as given, with no range check.
        /// </summary>
        protected int _buffersize = 10;
        protected int _highWatermark = 8;
        protected int _maxPackagesPerSecond = 50;
        /// <summary>
        /// Times in milliseconds according to the property descriptions; WriteToXML writes them
        /// with XmlConvert and ReadFromXML parses them the same way.
        /// </summary>
        protected float _t_processingFlow = 10f;
        protected float _t_normalTime = 5f;
        protected float _t_busyWaitTime = 50f;
        protected float _t_slow = 5f;
        protected float _t_decrementBusyCounter = 5f;
        protected float _t_ignoreTime = 10f;
        /// <summary>
        /// Copied by Equalize and stored in XML, but no INI key sets it.
        /// </summary>
        protected bool _promiscuousMode = true;
        #endregion

        #region Constructors

        /// <summary>
        /// default constructor
        /// </summary>
        public KNXDevice()
            : base()
        {
            // Starts empty; ReadFromXML appends the addresses from the routingTable1 element.
            _routingTable = new List<string>();
        }

        /// <summary>
        /// Copy-Constructor:
        /// Copies the passed object, incl. the ID...
        /// </summary>
        /// <param name="d"></param>
        public KNXDevice(KNXDevice d)
            : base(d)
        {
            // A new list filled with the source's entries, so the copy and the source never share
            // one table and changing one leaves the other as it was.
            _routingTable = new List<string>();
            _routingTable.AddRange(d.GroupAddressTable);
        }

        /// <summary>
        /// Copy-Constructor:
        /// Copies the passed object, but generates a new ID.
        /// </summary>
        /// <param name="d"></param>
        public KNXDevice(KNXDevice d, long idc)
            : base(d, idc)
        {
            // Same copying as the constructor above; only the base call differs, and it gives the
            // copy a fresh id from the shared counter.
            _routingTable = new List<string>();
            _routingTable.AddRange(d.GroupAddressTable);
        }

        /// <summary>
        /// Default-Constructor...
        /// </summary>
        /// <param name="pos">Position where the device should be initialized</param>
        public KNXDevice(Point pos)
            : base(pos)
        {
            _routingTable = new List<string>();

            // ReadFromXML appends to this list without clearing it, so these two addresses stay in
            // front of any loaded ones.
            _routingTable.Add("1/1/1");
            _routingTable.Add("1/1/2");
        }

        /// <summary>
        /// The one and only normal constructor...
        /// </summary>
        /// <param name="pic">Picture Symbol of device</param>
        /// <param name="pos">Position of the device</param>
        /// <param name="type">Device-Type of the device</param>
        public KNXDevice(Bitmap pic, Point pos, int type, long idc)
            : base(pic, pos, type, idc)
        {
            // Create standard routing Table
            _routingTable = new List<string>();

            _routingTable.Add("1/1/1");
            _routingTable.Add("1/1/2");
        }
        #endregion

        #region PublicProperties
        /// <summary>
        /// Gives the Routing Table
        /// </summary>
        [Editor(typeof(UIRoutingTableEditor), typeof(UITypeEditor))]        // User Interfaces
        [Browsable(true), Category("Flow Control Side 1"),
        Description("set group address table for side 1"),
        MergableProperty(true)]
        public List<string> GroupAddressTable
        {
            // Returns the live list, so a caller that adds or removes entries changes this
            // device's table directly.
            get { return _routingTable; }
            set
            {
                // A null assignment is ignored, so the table stays non-null after construction and
                // WriteToXML can always enumerate it.
                if (value != null)
                    _routingTable = value;
            }
        }

        /// <summary>
        /// Gives the buffersize
        /// </summary>
        [Browsable(true), Description("Set the buffer size"), Category("Flow Control")]
        public int BufferSize
        {
            get { return _buffersize; }
            set { _buffersize = value; }
        }

        /// <summary>
        /// Gives the highWatermark
        /// </summary>
        [Browsable(true), Description("Set the high watermark for the KNXIP Buffer"),
        Category("Flow Control")]
        public int HighWatermark
        {
            get { return _highWatermark; }
            set { _highWatermark = value; }
        }

        /// <summary>
        /// Gives the maximum number of Packages per second
        /// </summary>
        [Browsable(true), Description("Set the maximum number of telegrams which can be sent within one second"),
        Category("Flow Control")]
        public int MaxPackagesPerSecond
        {
            get { return _maxPackagesPerSecond; }
            set { _maxPackagesPerSecond = value; }
        }

        [Browsable(true), Category("Flow Control"), Description("[ms]determines the time during which the processor stands by after receiving a busywait message")]
        public float BusyWaitTime
        {
            get { return _t_busyWaitTime; }
            set { _t_busyWaitTime = value; }
        }


        [Browsable(true), Category("Flow Control"), Description("[ms]Set the time which has to elapse before another decrement of the buys counter can take place")]
        public float DecrementBusyCounterTime
        {
            get { return _t_decrementBusyCounter; }
            set { _t_decrementBusyCounter = value; }
        }


        [Browsable(true), Category("Flow Control"), Description("[ms]specifies the time period where the arrival of another busy telegram will not lead to an increment of the busycounter")]
        public float IgnoreTime
        {
            get { return _t_ignoreTime; }
            set { _t_ignoreTime = value; }
        }

        [Browsable(true), Category("Flow Control"), Description("[ms]specifies the minimum period of time between two normal ROUTING_INDICATION datagrams")]
        public float NormalTime
        {
            get { return _t_normalTime; }
            set { _t_normalTime = value; }
        }


        [Browsable(true), Category("Flow Control"), Description("[ms]specifies the time a processor needs to handle a ROUTING_INDICATION datagram")]
        public float ProcessingTime
        {
            get { return _t_processingFlow; }
            set { _t_processingFlow = value; }
        }


        [Browsable(true), Category("Flow Control"), Description("[ms]specifies the period of time the SlowDuration phase lasts")]
        public float SlowDurationTime
        {
            get { return _t_slow; }
            set { _t_slow = value; }
        }

        [Browsable(true), Category("Flow Control"), Description("true: no datagrams are discarded \n false: datagrams not in the routing table are discarded ")]
        public bool PromiscuousMode
        {
            get { return _promiscuousMode; }
            set { _promiscuousMode = value; }
        }

        #endregion

       /// <summary>
       /// An overload taking KNXDevice, separate from Device.Equalize(Device); which one runs
       /// depends on the static type of the argument. It copies the position and every flow-control
       /// value, but not the group address table, the id or the type.
       /// </summary>
       public virtual void Equalize(KNXDevice d)
        { 
            // Goes through the Position property, so the midpoint moves with the position.
            this.Position = d.Position;
            this._buffersize = d._buffersize;
            this._highWatermark = d._highWatermark;
            this._maxPackagesPerSecond = d._maxPackagesPerSecond;
            this._t_busyWaitTime = d._t_busyWaitTime; 
            this._t_decrementBusyCounter = d._t_decrementBusyCounter;
            this._t_ignoreTime = d._t_ignoreTime;
            this._t_normalTime = d._t_normalTime;
            this._t_processingFlow = d._t_processingFlow;
            this._t_slow = d._t_slow;
            this._promiscuousMode = d._promiscuousMode;
        }

        /// <summary>
        /// Write everything in the XML.
        /// </summary>
        /// <param name="doc">xml document</param>
        /// <param name="xn">node where the device is deposited</param>
        public virtual void WriteToXML(XmlDocument doc, XmlNode xn)
        {
            // Each value becomes its own child element of xn. The names must match the ones
            // ReadFromXML looks up; it finds them by name, so their order does not matter to it.
            XmlElement xe;
            XmlText xt;
            
            xe = doc.CreateElement("bufferSize");
            xt = doc.CreateTextNode(_buffersize.ToString());
            xe.AppendChild(xt);
            xn.AppendChild(xe);

            xe = doc.CreateElement("highWatermark");
            xt = doc.CreateTextNode(_highWatermark.ToString());
            xe.AppendChild(xt);
            xn.AppendChild(xe); 
            
            xe = doc.CreateElement("maxPackagesPerSecond");
            xt = doc.CreateTextNode(_maxPackagesPerSecond.ToString());
            xe.AppendChild(xt);
            xn.AppendChild(xe);

            xe = doc.CreateElement("busyWaitTime");
            xt = doc.CreateTextNode(XmlConvert.ToString(_t_busyWaitTime));
            xe.AppendChild(xt);
            xn.AppendChild(xe);

            xe = doc.CreateElement("decrementBusyCounterTime");
            xt = doc.CreateTextNode(XmlConvert.ToString(_t_decrementBusyCounter));
            xe.AppendChild(xt);
            xn.AppendChild(xe);

            xe = doc.CreateElement("ignoreTime");
            xt = doc.CreateTextNode(XmlConvert.ToString(_t_ignoreTime));
            xe.AppendChild(xt);
            xn.AppendChild(xe);

            xe = doc.CreateElement("normalTime");
            xt = doc.CreateTextNode(XmlConvert.ToString(_t_normalTime));
            xe.AppendChild(xt);
            xn.AppendChild(xe);


            xe = doc.CreateElement("processingFlowTime");
            xt = doc.CreateTextNode(XmlConvert.ToString(_t_processingFlow));
            xe.AppendChild(xt);
            xn.AppendChild(xe);

            xe = doc.CreateElement("slowTime");
            xt = doc.CreateTextNode(XmlConvert.ToString(_t_slow));
            xe.AppendChild(xt);
            xn.AppendChild(xe);

            xe = doc.CreateElement("promiscuousMode");
            // bool.ToString gives True or False; lowercasing gives true or false, the forms
            // XmlConvert.ToBoolean accepts when reading back.
            xt = doc.CreateTextNode(_promiscuousMode.ToString().ToLower());
            xe.AppendChild(xt);
            xn.AppendChild(xe);

            ///////////////////////////////////////////

            XmlNode xn2 = doc.CreateNode(XmlNodeType.Element, "routingTable1", "");

            // Each address becomes an address element under routingTable1. An empty table still
            // writes an empty routingTable1 element, which ReadFromXML needs to find.
            foreach (string s in this.GroupAddressTable)
            {
                xe = doc.CreateElement("address");
                xt = doc.CreateTextNode(s);
                xe.AppendChild(xt);
                xn2.AppendChild(xe);
            }

            xn.AppendChild(xn2);
        }

        /// <summary>
        /// Read everything from the XML.
        /// </summary>
        /// <param name="xn">node where the device is deposited</param>
        public virtual void ReadFromXML(XmlNode xn)
        {
            // Every element read here must exist under xn. SelectSingleNode returns null for a
            // missing one, and reading InnerText then throws, after the fields above it have
            // already changed.
            _buffersize = XmlConvert.ToInt32(xn.SelectSingleNode("bufferSize").InnerText);
            _highWatermark = XmlConvert.ToInt32(xn.SelectSingleNode("highWatermark").InnerText);
            _maxPackagesPerSecond = XmlConvert.ToInt32(xn.SelectSingleNode("maxPackagesPerSecond").InnerText);
            _t_busyWaitTime = (float)XmlConvert.ToDouble(xn.SelectSingleNode("busyWaitTime").InnerText);
            _t_decrementBusyCounter = (float)XmlConvert.ToDouble(xn.SelectSingleNode("decrementBusyCounterTime").InnerText);
            _t_ignoreTime = (float)XmlConvert.ToDouble(xn.SelectSingleNode("ignoreTime").InnerText);
            _t_normalTime = (float)XmlConvert.ToDouble(xn.SelectSingleNode("normalTime").InnerText);
            _t_processingFlow = (float)XmlConvert.ToDouble(xn.SelectSingleNode("processingFlowTime").InnerText);
            _t_slow = (float)XmlConvert.ToDouble(xn.SelectSingleNode("slowTime").InnerText);
            _promiscuousMode = XmlConvert.ToBoolean(xn.SelectSingleNode("promiscuousMode").InnerText);
            
            // Enumerating the node walks its address child elements, and each text is appended to
            // the table the device already holds.
            foreach (XmlNode xn2 in xn.SelectSingleNode("routingTable1"))
            {
                _routingTable.Add(xn2.InnerText);
            }
        }

        /// <summary>
        /// Relevant text from the ini file for an knxipnetdevice lies between "knxSide1" and "knxSide2" .
        /// From the ini file only reading from side 1 is allowed.
        /// </summary>
        /// <param name="s"></param>
        public virtual void ReadFromINI(string s) 
        {
            // A line naming knxSide1 is read only if it also names knxIpFlow. A line naming
            // knxSide2 is skipped, and any other line naming knxIpFlow is read as a generic
            // setting. The knxSide1 test comes first, so a line naming both sides counts as side
            // 1.
            if (s.Contains("knxSide1"))              //TEXT between side1 and side2 will be assigned to side1 
            {
                if (s.Contains("knxIpFlow"))
                {
                    ReadKnxIpFlowFromINI(s);
                }
            }
            else if (s.Contains("knxSide2"))         //from side2 is no further text read (only the generic refers to side1)
            { 
                // Side 2 lines are left to overriding methods such as KNXIPDevice.ReadFromINI,
                // which call this method first and then test for knxSide2 themselves.
                return; 
            }
            else if (s.Contains("knxIpFlow"))        //generic
            {
                ReadKnxIpFlowFromINI(s);
            }
        }


        /// <summary>
        /// Read knx related text from ini file
        /// </summary>
        /// <param name="s"></param>
        protected virtual void ReadKnxIpFlowFromINI(string s) 
        {
            // Keys are found by case-sensitive substring match and the first matching branch wins.
            // A line holding several keys therefore sets only the earliest one in this chain. Each
            // branch assigns its value only while its setters flag (indexes 0 to 8) is false, then
            // sets the flag, so a repeated key keeps the first value read.
            if (s.Contains("buffersize"))
            {
                // The cast to int truncates toward zero: a line ending in 12.9 sets BufferSize to
                // 12.
                if (!setters[0])
                    this.BufferSize = (int)GetValueFromString(s);
                setters[0] = true;
            }
            else if (s.Contains("highwatermark"))
            {
                if (!setters[1])
                    this.HighWatermark = (int)GetValueFromString(s);
                setters[1] = true;
            }
            else if (s.Contains("t_processingFlow"))
            {
                if (!setters[2])
                    this.ProcessingTime = (float)GetValueFromString(s);
                setters[2] = true;
            }
            else if (s.Contains("t_busyWaitTime"))
            {
                if (!setters[3])
                    this.BusyWaitTime = (float)GetValueFromString(s);
                setters[3] = true;
            }
            else if (s.Contains("t_slow"))
            {
                if (!setters[4])
                    this.SlowDurationTime = (float)GetValueFromString(s);
                setters[4] = true;
            }
            else if (s.Contains("t_decrementBusyCounter"))
            {
                if (!setters[5])
                    this.DecrementBusyCounterTime = (float)GetValueFromString(s);
                setters[5] = true;
            }
            else if (s.Contains("t_ignoreTime"))
            {
                if (!setters[6])
                    this.IgnoreTime = (float)GetValueFromString(s);
                setters[6] = true;
            }
            else if (s.Contains("t_normalTime"))
            {
                if (!setters[7])
                    this.NormalTime = (float)GetValueFromString(s);
                setters[7] = true;
            }
            else if (s.Contains("maxPackagesPerSecond"))
            {
                if (!setters[8])
                    this.MaxPackagesPerSecond = (int)GetValueFromString(s);
                setters[8] = true;
            }  
        }
        
        /// <summary>
        /// Takes the text after the last "=" in the string up to its last digit and converts it to a double value. 
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public virtual double GetValueFromString(string s) 
        {
            // Example: for "a.b = 12.5ms", the trimmed text after the last '=' is "12.5ms". Its
            // last digit is at index 3, so "12.5" is parsed to 12.5.
            char[] numbers = "0123456789".ToCharArray();
            // If s has no '=', LastIndexOf gives -1, the start becomes 0 and the whole trimmed
            // string is used.
            string res = s.Substring(s.LastIndexOf('=') + 1).Trim();
            string tmp = res.Substring(0, res.LastIndexOfAny(numbers) + 1);
            // INI values use a decimal point, whatever the system's culture.
            return Convert.ToDouble(tmp, CultureInfo.InvariantCulture); 
        }
    }
}
