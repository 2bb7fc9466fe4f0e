using System;

namespace SybeVan
{
    //
    // TWTIMER: The SybeVan Timer class
    //
    public class TWTimer
    {
        // Enums
        protected enum TWTimerState
        {
            Stopped,
            Running,
            CountDown,
            Paused,
        }

        // Members
        protected TWTimerState m_State;
        /// <summary>
        /// This is elapsed time when running and remaining time when counting down.
        /// </summary>
        protected TimeSpan m_ElapsedTime = new TimeSpan(0);
        public TimeSpan ElapsedTime
        {
            get
            {
                // Reading the property moves the timer forward, so each read changes m_Ref.
                this.Update();
                return m_ElapsedTime;
            }
        }
        protected TWTimerState m_PrevState;
        protected DateTime m_Ref = DateTime.Now;

        public TWTimer()
        {
        }

        //
        // UPDATE: Internal refresh of the elapsed time
        //
        protected void Update()
        {
            if (m_State == TWTimerState.Running)
            {
                // Adds the real time since the last refresh and then resets the reference point,
                // so repeated reads never count the same time twice.
                m_ElapsedTime = new TimeSpan(m_ElapsedTime.Ticks + (DateTime.Now.Ticks - m_Ref.Ticks));
                m_Ref = DateTime.Now;
            }
            else if (m_State == TWTimerState.CountDown)
            {
                // Taken in ticks.
                long diff = (DateTime.Now.Ticks - m_Ref.Ticks);
                // The countdown stops at zero instead of going negative.
                if (diff > m_ElapsedTime.Ticks) m_ElapsedTime = new TimeSpan(0);
                else
                {
                    m_ElapsedTime = new TimeSpan(m_ElapsedTime.Ticks - diff);
                }
                m_Ref = DateTime.Now;
            }
        }

        //
        // START: Starts the time
        //
        public void Start()
        {
            m_ElapsedTime = new TimeSpan(0);
            m_Ref = DateTime.Now;
            m_State = TWTimerState.Running;
        }

        //
        // STARTCOUNTDOWN: Starts the timer in countdown mode
        //
        public void StartCountDown( long p_Seconds )
        {
            m_ElapsedTime = TimeSpan.FromSeconds(p_Seconds);
            m_Ref = DateTime.Now;
            m_State = TWTimerState.CountDown;
        }

        //
        // STOP: Stops the timer
        //
        public void Stop()
        {
            // Stop keeps the elapsed value. Update then does nothing, so the value stays fixed
            // until Start.
            m_State = TWTimerState.Stopped;
        }

        //
        // PAUSE: Pauses the timer
        //
        public void Pause()
        {
            // A second Pause keeps the state from before the first, so Resume still goes back to it.
            // The time run so far is taken in before the timer stops counting.
            Update();
            if (m_State != TWTimerState.Paused)
                m_PrevState = m_State;
            m_State = TWTimerState.Paused;
        }

        //
        // RESUME: Resumes the timer
        //
        public void Resume()
        {
            // Anything that was not counting down resumes as Running, including a timer that was
            // Stopped before the pause.
            m_State = m_PrevState == TWTimerState.CountDown ? TWTimerState.CountDown : TWTimerState.Running;
            m_PrevState = TWTimerState.Stopped;
            // Resetting the reference drops the paused interval from the total.
            m_Ref = DateTime.Now;
        }

        //
        // TOSTRING: Returns the string
        //
        public override string ToString()
        {
            // The last field shows tenths of a second; for example, 1234 ms gives 2. The time is
            // read once, so all the fields show the same moment.
            TimeSpan l_Time = ElapsedTime;
            string ret = String.Format("{0:00}:{1:00}:{2:00}.{3:0}", l_Time.Hours, l_Time.Minutes, l_Time.Seconds, l_Time.Milliseconds / 100 );
            return ret;
        }
    }
}
