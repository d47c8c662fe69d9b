namespace SimulationSetup
{
    /// <summary>
    /// A value with the number of times it occurs; writeProp picks the most common one.
    /// </summary>
    public class ValueCount<TValue, TCount>
    {
        private TValue _value;
        private TCount _count;

        public ValueCount(TValue _value, TCount _count)
        {
            this._value = _value;
            this._count = _count;
        }

        public TValue Value
        {
            get { return _value; }
        }

        public TCount Count
        {
            get { return _count; }
        }
    }
}
