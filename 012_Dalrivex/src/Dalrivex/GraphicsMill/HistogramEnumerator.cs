/*
 * Walks a Histogram by index through the non-generic IEnumerator protocol. The index starts at -1,
 * so MoveNext must be called before Current. MoveNext advances first and then compares with
 * Length, so a histogram of length 3 yields indices 0, 1 and 2 and then returns false.
 */
using System.Collections;
using System;

namespace Dalrivex.GraphicsMill
{
    internal class HistogramEnumerator : IEnumerator
    {
        internal HistogramEnumerator(Histogram histogram)
        {
            if (histogram == null)
            {
                throw new ArgumentNullException("histogram");
            }
            m_pHistogram = histogram;
            m_intIndex = -1;
        }

        public virtual object Current
        {
            get
            {
                return m_pHistogram[m_intIndex];
            }
        }

        public virtual bool MoveNext()
        {
            m_intIndex += 1;
            return m_intIndex < m_pHistogram.Length;
        }

        public virtual void Reset()
        {
            m_intIndex = -1;
        }

        private int m_intIndex;
        private Histogram m_pHistogram;
    }
}
