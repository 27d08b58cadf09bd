/*
 * Holds an instrument ID and a count, filled either from an InstrumentWrap or from a string
 * key/value pair.
 */
namespace Game
{
    public class InstrumentInfo
    {
        private int _InstrumentId;
        private int _InstrumentCount;

        public InstrumentInfo()
        {
        }

        public int InstrumentId
        {
            get { return _InstrumentId; }
        }

        public int InstrumentCount
        {
            get { return _InstrumentCount; }
        }

        public void ParseWrap(InstrumentWrap inw)
        {
            _InstrumentId = inw.Id;
            _InstrumentCount = inw.Count;
        }

        /// <summary>
        /// Both strings go through int.Parse, so a non-numeric key or value throws a
        /// FormatException.
        /// </summary>
        public void SetInfo(StringKVWrap wrap)
        {
            _InstrumentId = int.Parse(wrap.Key);
            _InstrumentCount = int.Parse(wrap.Value);
        }
    }
}
