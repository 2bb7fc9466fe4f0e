/*
 * Keeps a list of thread descriptors without duplicates and starts or stops them one at a time or
 * all together. Starting sets the descriptor's Working flag before Thread.Start and clears it
 * again if starting throws. Stopping clears Working, then waits at most StopTimeout for the thread
 * to end, so a thread body that reads Working can use it to exit. Failures are logged as warnings
 * and reported through the bool results.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace SybeVan.Xna
{
    public class TWThreadManager
    {
        private List<TWThreadDescr> m_Threads = new List<TWThreadDescr>();

        public void AddThread(TWThreadDescr p_Thread)
        {
            if (!m_Threads.Contains(p_Thread))
            {
                m_Threads.Add(p_Thread);
            }
        }

        public void RemoveThread(TWThreadDescr p_Thread)
        {
            if (m_Threads.Contains(p_Thread))
            {
                m_Threads.Remove(p_Thread);
            }
        }

        public bool StartThread(TWThreadDescr p_Thread)
        {
            bool loc_Result = true;
            
            // Only enabled descriptors that are not working get started. Any other descriptor
            // counts as success.
            if (!p_Thread.Working && p_Thread.Enabled)
            {
                try
                {
                    // Set before Start, so Working is already true when the thread begins running.
                    p_Thread.Working = true;
                    p_Thread.Thread.Start();
                }
                catch (Exception loc_Ex)
                {
                    TWObject.Logs.TraceWarning("Caught error while starting thread '" + p_Thread.Name +
                        "' (stack trace:\n" + loc_Ex.ToString() + ").");

                    p_Thread.Working = false;
                    loc_Result = false;
                }
            }

            return loc_Result;
        }

        public bool StopThread(TWThreadDescr p_Thread)
        {
            bool loc_Result = true;
            
            // A descriptor not marked Working returns true without any action.
            if (p_Thread.Working)
            {
                try
                {
                    p_Thread.Working = false;
                    p_Thread.Thread.Join(p_Thread.StopTimeout);
                }
                catch (Exception loc_Ex)
                {
                    TWObject.Logs.TraceWarning("Caught error while stopping thread '" + p_Thread.Name +
                        "' (stack trace:\n" + loc_Ex.ToString() + ").");

                    loc_Result = false;
                }
            }

            return loc_Result;
        }

        public bool StartAllThreads()
        {
            bool loc_Result = true;

            // Tries every thread even after a failure. The result is false if any of them failed.
            foreach (TWThreadDescr loc_Thread in m_Threads)
            {
                if (!StartThread(loc_Thread))
                {
                    loc_Result = false;
                }
            }

            return loc_Result;
        }

        public bool StopAllThreads()
        {
            bool loc_Result = true;

            foreach (TWThreadDescr loc_Thread in m_Threads)
            {
                if (!StopThread(loc_Thread))
                {
                    loc_Result = false;
                }
            }

            return loc_Result;
        }
    }
}
