using System.Linq;
using Microsoft.Xna.Framework;

namespace SybeVan.Xna
{
    /// <summary>
    /// Contains a vector3 that morphs from one value to another
    /// </summary>
    public class TWMorphableVector3
    {
        #region Variables
        /// <summary>
        /// Linear morph between two vectors across integer steps from m_RangeMin to m_RangeMax.
        /// </summary>
        private Vector3 m_StartValue, m_StopValue, m_CurValue;
        private int m_RangeMin, m_RangeMax, m_CurPos;
        private float m_PosAsFloat;
        #endregion

        #region Properties
        public Vector3 Value
        {
            get { return m_CurValue; }
        }

        public bool IsComplete
        {
            // A new instance has all ranges at zero, so it reports complete.
            get { return (m_CurPos >= m_RangeMax); }
        }
        #endregion

        #region Methods
        /// <param name="p_StartC">start value</param>
        /// <param name="p_StopC">stop value</param>
        /// <param name="p_Start">start position</param>
        /// <param name="p_Stop">stop position</param>
        public void SetRange(Vector3 p_StartC, Vector3 p_StopC, int p_Start, int p_Stop)
        {
            m_CurValue = m_StartValue = p_StartC;
            m_StopValue = p_StopC;
            m_CurPos = m_RangeMin = p_Start;
            m_RangeMax = p_Stop;
            m_PosAsFloat = 0.0f;
        }

        public void SetPosition(int p_Pos)
        {
            // Positions outside the range are clamped to its ends.
            if (p_Pos <= m_RangeMin)
            {
                m_CurPos = m_RangeMin;
                m_CurValue = m_StartValue;
                m_PosAsFloat = 0;
            }
            else if (p_Pos >= m_RangeMax)
            {
                m_CurPos = m_RangeMax;
                m_CurValue = m_StopValue;
                m_PosAsFloat = 1.0f;
            }
            else
            {
                m_CurPos = p_Pos;
                // The fraction of the range covered, e.g. range 0 to 4 at step 1 gives 0.25.
                m_PosAsFloat = m_CurPos - m_RangeMin;
                // This branch only runs when min < p_Pos < max, so the divisor is never zero.
                m_PosAsFloat /= (m_RangeMax - m_RangeMin);
                m_CurValue = Vector3.Lerp(m_StartValue, m_StopValue, m_PosAsFloat);
            }
        }

        /// <summary>
        /// increment the position of the value with one iteration
        /// </summary>
        public void IncPosition()
        {
            // Once the end is reached, further calls do nothing.
            if (m_CurPos < m_RangeMax)
            {
                SetPosition(m_CurPos + 1);
            }
        }

        /// <summary>
        /// decrement the position of the value with one iteration
        /// </summary>
        public void DecPosition()
        {
            if (m_CurPos > m_RangeMin)
            {
                SetPosition(m_CurPos - 1);
            }
        }
        #endregion
    }
}
