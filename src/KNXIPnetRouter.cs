/*
 * A single-gate router device with five settings: buffer size, medium workload, processing time,
 * pass-through probability and a count of devices. The settings are edited in the property grid
 * and copied between instances by Equalize. Four of them are saved and loaded as XML elements
 * after the base device's data, and the same four can also be set from INI lines marked knxSide2.
 * The setters cap both percentages at 100. Every connection maps to the same NED gate pair, out1
 * and in1.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.ComponentModel;

namespace SimulationSetup
{
    [Serializable]
    public class KNXIPnetRouter : KNXDevice
    {
        /// <summary>
        /// Shared by all instances; the bitmap-taking constructor replaces it for every one.
        /// </summary>
        protected static Bitmap OriginalSymbol = WorkSpace.DrawNetRouter( );
        /// <summary>
        /// Defaults used when nothing is copied or read: buffer 10, workload 50, processing time 20
        /// ms, probability 80 and one device.
        /// </summary>
        protected uint _knxbuffersize = 10;
        protected uint _workloadofknxnet = 50;
        protected float _knxnetprocessingtime = 20.0f;
        protected uint _passthroughprobability = 80;
        protected uint _numberOfDevices = 1;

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
                // The midpoint comes from the shared symbol's size; a symbol 40 pixels wide placed
                // at X 100 gives midpoint X 120.
                midpoint.X = value.X + OriginalSymbol.Width / 2;
                midpoint.Y = value.Y + OriginalSymbol.Height / 2;
            }
        }

        [Category("Screen")]
        [Browsable(true)]
        [Description("Sets the number of same devices")]
        public uint NumberofDevices
        {
            get
            {
                return _numberOfDevices;
            }
            set
            {
                _numberOfDevices = value;
            }
        }



        [Category("KNXnetRouter")]
        [Browsable(true)]
        [Description("specifies the buffersize for the buffer which stores the telegrams that are coming from the TP medium")]
        public uint TPBufferSize
        {
            get
            {
                return _knxbuffersize;
            }
            set
            {
                _knxbuffersize = value;
            }
        }


        [Category("KNXnetRouter")]
        [Browsable(true)]
        [Description("[%]specifies the utilization of the KNX medium. If the utilization is 100% the router is not able to forward a single datagram")]
        public uint WorkLoadOfKNXnet
        {
            get
            {
                return _workloadofknxnet;
            }
            set
            {
                // Values above 100 are stored as 100; for example, 150 becomes 100.
                if (value > 100)
                    _workloadofknxnet = 100;
                else
                    _workloadofknxnet = value;
            }
        }


        [Category("KNXnetRouter")]
        [Browsable(true)]
        [Description("[ms]specifies the time a TP packet remains on the bus")]
        public float KNXnetProcessingTime
        {
            get
            {
                return _knxnetprocessingtime;
            }
            set
            {
                _knxnetprocessingtime = value;
            }
        }


        [Category("KNXnetRouter")]
        [Browsable(true)]
        [Description("[%]specifies the time a TP packet remains on the bus")]
        public uint PassThroughProbability
        {
            get
            {
                return _passthroughprobability;
            }
            set
            {
                // Capped at 100 in the same way as WorkLoadOfKNXnet.
                if (value > 100)
                    _passthroughprobability = 100;
                else
                    _passthroughprobability = value;
            }
        }


        public KNXIPnetRouter()
        {
            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;
            type = Type_KNXIPnetRouter;
        }

        public KNXIPnetRouter(KNXIPnetRouter d)
            : base(d)
        {
            // Equalize copies all five settings from d.
            this.Equalize(d);

            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;
            type = Type_KNXIPnetRouter;
        }


        public KNXIPnetRouter(KNXIPnetRouter d, Int64 idc)
            : base(d, idc)
        {
            this.Equalize(d);

            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;
            type = Type_KNXIPnetRouter;
        }

        public KNXIPnetRouter(Point pos) : base(pos)
        {
            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;
            type = Type_KNXIPnetRouter;

            AssignNewId();

            // Set after the size, so the midpoint comes from the symbol.
            this.Position = pos;
            type = Type_KNXIPnetRouter;
        }

        public KNXIPnetRouter(Bitmap pic, Point pos, int type, Int64 idc, uint numberOfDevices)
            : base(pic, pos, type, idc)
        {
            // The device count comes from the caller instead of the default of one.
            _numberOfDevices = numberOfDevices;
            OriginalSymbol = pic;

            AssignNewId();

            this._width = OriginalSymbol.Width;
            this._height = OriginalSymbol.Height;
            Position = pos;
            this.type = Type_KNXIPnetRouter;
        }


        public override Device CreateNewCopy()
        {
            // The copy starts with no connections.
            KNXIPnetRouter dev = new KNXIPnetRouter(this, 1) ;
            dev.ConnectedToList = new List<Connection>();
            return dev;
        }


        public override string ToString()
        {
            return "KNXIPnetRouter";
        }

        public override void Equalize(KNXDevice d)
        {
            base.Equalize(d);
            // Fails if d is not a KNXIPnetRouter, because router would be null.
            KNXIPnetRouter router = d as KNXIPnetRouter;
            // The fields are written directly, so the setters' caps are not applied again here.
            _knxbuffersize = router.TPBufferSize;
            _workloadofknxnet = router.WorkLoadOfKNXnet;
            _knxnetprocessingtime = router.KNXnetProcessingTime ;
            _passthroughprobability = router.PassThroughProbability;
            _numberOfDevices = router.NumberofDevices;
        }

        /// <summary>
        /// There is only one gate, so every connection gets the same name.
        /// </summary>
        public override string ToStringNEDout(Connection c)
        {
            return StringKNXnetIPRouter + _tempID.ToString() + ".out1++";

        }

        public override string ToStringNEDin(Connection c)
        {
            return StringKNXnetIPRouter + _tempID.ToString() + ".in1++";

        }

        #region XMLfunktionen
        /// <summary>
        /// Writes four elements; NumberofDevices is not among them, and ReadFromXML reads the same
        /// four.
        /// </summary>
        public override void WriteToXML(XmlDocument doc, XmlNode xn)
        {
            base.WriteToXML(doc, xn);
            XmlElement ele_new = doc.CreateElement("knxBufferSize");
            XmlText txt_new = doc.CreateTextNode(_knxbuffersize.ToString());
            ele_new.AppendChild(txt_new);
            xn.AppendChild(ele_new);

            ele_new = doc.CreateElement("workloadOfKnxNet");
            txt_new = doc.CreateTextNode(_workloadofknxnet.ToString());
            ele_new.AppendChild(txt_new);
            xn.AppendChild(ele_new);

            ele_new = doc.CreateElement("knxNetProcessingTime");
            // XmlConvert writes the float with a decimal point whatever the machine's locale.
            txt_new = doc.CreateTextNode(XmlConvert.ToString(_knxnetprocessingtime));
            ele_new.AppendChild(txt_new);
            xn.AppendChild(ele_new);

            ele_new = doc.CreateElement("passThroughProbability");
            txt_new = doc.CreateTextNode(_passthroughprobability.ToString());
            ele_new.AppendChild(txt_new);
            xn.AppendChild(ele_new);
        }

        public override void ReadFromXML(XmlNode xn)
        {
            base.ReadFromXML(xn);
            // Math.Abs makes a negative stored value positive before the cast to uint, so -5
            // becomes 5; Int32.MinValue makes Math.Abs throw OverflowException.
            _knxbuffersize = (uint)Math.Abs(XmlConvert.ToInt32(xn.SelectSingleNode("knxBufferSize").InnerText));
            _workloadofknxnet = (uint)Math.Abs(XmlConvert.ToInt32(xn.SelectSingleNode("workloadOfKnxNet").InnerText));
            // XmlConvert reads the invariant-culture text that WriteToXML writes.
            _knxnetprocessingtime = (float)XmlConvert.ToDouble(xn.SelectSingleNode("knxNetProcessingTime").InnerText);
            _passthroughprobability = (uint)Math.Abs(XmlConvert.ToInt32(xn.SelectSingleNode("passThroughProbability").InnerText));
        }

        public override void ReadFromINI(string s)
        {
            base.ReadFromINI(s);

            // Handles only lines containing knxSide2. The keys are tested in this order, so a line
            // containing buffersize is never read as one of the later keys.
            if (s.Contains("knxSide2"))
            {
                if (s.Contains("buffersize"))
                {
                    // Each setters flag keeps the first value read for its key, and later lines
                    // with the same key are ignored.
                    if (!setters[10])
                    {
                        TPBufferSize = (uint)GetValueFromString(s);
                        setters[10] = true;
                    }
                }
                else if (s.Contains("workloadofknxnet"))
                {
                    if (!setters[11])
                    {
                        // Set through the property, so a value above 100 is capped.
                        WorkLoadOfKNXnet = (uint)GetValueFromString(s);
                        setters[11] = true;
                    }
                }
                else if (s.Contains("knxnetprocessingtime"))
                {
                    if (!setters[12])
                    {
                        KNXnetProcessingTime = (float)GetValueFromString(s);
                        setters[12] = true;
                    }
                }
                else if (s.Contains("passthroughprobability"))
                {
                    if (!setters[13])
                    {
                        PassThroughProbability = (uint)GetValueFromString(s);
                        setters[13] = true;
                    }
                }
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

            }

        }
        #endregion

    }
}
