/*
 * Queues messages, each with a title and an integer type, and shows them one at a time through an
 * optional handler, driven by countdowns on each update. Update cycles through three phases. First
 * it shows the head of the queue and waits the time the handler returns. Then it drops that
 * message from the queue and waits MessageDuration. Finally it hides the message and waits the
 * handler's hide time. Without a handler, messages still advance on the same schedule, but nothing
 * is displayed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SybeVan.Xna.ui
{
    public class TWMessage
    {
        public int Type;
        public String Message = "";
        public String Title = "";
        public object Tag = null;

        public TWMessage(string p_Title, string p_Msg, int p_Type)
        {
            Title = p_Title;
            Message = p_Msg;
            Type = p_Type;
        }
    }

    public class TWMessageMgr : TWRenderableObject
    {
        List<TWMessage> m_Messages = new List<TWMessage>();
        TWMessage m_CurMsg = null;
        int duration = 0;
        /// <summary>
        /// Counted in Update calls, not in elapsed time: with the default of 200, a message stays
        /// up for 200 updates after its show delay.
        /// </summary>
        int m_DisplayDuration = 200;

        TWIMessageHandler m_Handler = null;

        public int MessageDuration
        {
            set { m_DisplayDuration = value; }
            get { return m_DisplayDuration; }
        }

        public void SetHandler(TWIMessageHandler p_Handler)
        {
            m_Handler = p_Handler;
        }

        //
        // queue message, type = severity
        //
        public void ShowMessage(string p_Msg, int p_Type)
        {
            m_Messages.Add(new TWMessage("",p_Msg, p_Type));
        }

        public void ShowMessage(string p_Title, string p_Msg, int p_Type)
        {
            m_Messages.Add(new TWMessage(p_Title, p_Msg, p_Type));
        }

        public override void Update(GameTime p_GT)
        {
            // wait 
            if (duration > 0)
            {
                duration--;
            }
            else
            {
                if (m_CurMsg == null)
                {
                    if (m_Messages.Count >= 1)
                    {
                        m_CurMsg = m_Messages[0];

                        if (m_Handler != null)
                            duration = m_Handler.ShowMessage(m_CurMsg);
                    }
                }
                else
                {
                    // The first time through this branch, the shown message is still the head, so
                    // it is removed and the display wait begins. On the next pass it is no longer
                    // the head, which leads to the hide.
                    if (m_Messages.Count > 0 && m_CurMsg == m_Messages[0])
                    {
                        m_Messages.RemoveAt(0);
                        duration = m_DisplayDuration;
                    }
                    else
                    {
                        if (m_Handler != null)
                            duration = m_Handler.HideMessage();
                            
                        m_CurMsg = null;
                    }
                }                
            }
        }
    }
}
