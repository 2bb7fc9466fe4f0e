using System;

namespace SybeVan.logs
{
    /// <summary>
    /// One log entry: its message, its status and the time it was made.
    /// </summary>
    public class TWLog
    {
        public string Message;
        public TWLogStatus Status;
        public DateTime LogTime;

        public TWLog(string p_Msg, TWLogStatus p_Status)
        {
            Message = p_Msg;
            Status = p_Status;
            LogTime = DateTime.Now;
        }
    }
}
