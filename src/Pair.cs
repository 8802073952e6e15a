namespace SkyBurner
{
    /// <summary>
    /// Two values kept together; XMLPropertyBag keeps its name/value items in a list of these.
    /// </summary>
    public class Pair<T1, T2>
    {
        private T1 m_first;
        private T2 m_second;

        public T1 First
        {
            get { return m_first; }
        }

        public T2 Second
        {
            get { return m_second; }
        }

        public Pair(T1 pFirst, T2 pSecond)
        {
            m_first = pFirst;
            m_second = pSecond;
        }
    }
}
