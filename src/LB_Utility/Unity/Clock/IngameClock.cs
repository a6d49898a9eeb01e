/*
 * Wraps a Stopwatch whose Elapsed stays zero until Start is called.
 */
using System;
using System.Diagnostics;

namespace LB_Utility.Unity.Clock
{
    public class IngameClock
    {
        private readonly Stopwatch m_stopwatch = new();

        public TimeSpan Elapsed => m_stopwatch.Elapsed;

        public void Start()
        {
            m_stopwatch.Start();
        }
    }
}
