using System;

namespace SimulationSetup
{
    /// <summary>
    /// A line between two devices on the canvas. Serializable, because Device.Clone copies a
    /// device together with its connections.
    /// </summary>
    [Serializable]
    public class Connection
    {
        private Device d1;
        private Device d2;
        private long id;
        private bool selected;
        private bool deleted;
        private long multicastID;
        private bool tempSelected1;
        private bool tempSelected2;

        /// <summary>
        /// The ID is built from both device IDs, smaller one first, so the same two devices give
        /// the same ID whichever way round they are connected.
        /// </summary>
        public Connection(Device d1, Device d2)
        {
            this.d1 = d1;
            this.d2 = d2;
            id = (Math.Min(d1.ID, d2.ID) << 32) | Math.Max(d1.ID, d2.ID);
        }

        public long ID
        {
            get { return id; }
        }

        public Device D1
        {
            get { return d1; }
            set { d1 = value; }
        }

        public Device D2
        {
            get { return d2; }
            set { d2 = value; }
        }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        public bool Deleted
        {
            get { return deleted; }
        }

        public long MulticastID
        {
            get { return multicastID; }
            set { multicastID = value; }
        }

        /// <summary>
        /// Marks the connection as deleted; the devices list removes it afterwards.
        /// </summary>
        public void Delete()
        {
            deleted = true;
        }

        /// <summary>
        /// Returns the device at the other end of the connection.
        /// </summary>
        public Device GetPairedDevice(Device d)
        {
            if (d == d1)
                return d2;
            return d1;
        }

        /// <summary>
        /// Marks the end that belongs to d, found by device ID, so a clone of an end counts as
        /// that end.
        /// </summary>
        public void TempSelect(Device d)
        {
            if (d.ID == d1.ID)
                tempSelected1 = true;
            else if (d.ID == d2.ID)
                tempSelected2 = true;
        }

        /// <summary>
        /// True when both ends were marked by TempSelect since the last read. Reading clears the
        /// marks.
        /// </summary>
        public bool TempSelected
        {
            get
            {
                bool both = tempSelected1 && tempSelected2;
                tempSelected1 = false;
                tempSelected2 = false;
                return both;
            }
        }
    }
}
