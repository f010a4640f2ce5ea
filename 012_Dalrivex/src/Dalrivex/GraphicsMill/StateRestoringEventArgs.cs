/*
 * Event arguments with a Cancel flag that starts false. A handler can set it, and the code that
 * raised the event can read it back afterwards.
 */
using System;

namespace Dalrivex.GraphicsMill
{
    public class StateRestoringEventArgs : EventArgs
    {
        public StateRestoringEventArgs()
        {
            m_bCancel = false;
        }

        public bool Cancel
        {
            get
            {
                return m_bCancel;
            }
            set
            {
                m_bCancel = value;
            }
        }

        private bool m_bCancel;
    }
}
