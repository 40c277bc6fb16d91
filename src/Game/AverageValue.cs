/*
 * A running mean kept as a sum and a count. GetValue returns 0 before any Add instead of dividing
 * by zero. Being a struct, each copy keeps its own totals.
 */
namespace Game
{
    //WARNING: Legacy, but fairly popular and tested. Avoid this class for new code.
    public struct AverageValue
    {
        public void Add(float value)
        {
            m_value += value;
            m_count++;
        }

        public float GetValue()
        {
            return m_count != 0 ? (m_value / m_count) : 0;
        }

        public static explicit operator float(AverageValue value)
        {
            return value.GetValue();
        }

        private float m_value;
        private int m_count;
    }
}
