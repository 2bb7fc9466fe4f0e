/*
 * Maps an integer position within a range onto a float that moves linearly between a start value
 * and a stop value. Positions outside the range clamp to the ends. SetRange only stores the
 * bounds, and the value is recomputed only when a position is set, so SetPosition must follow
 * SetRange.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SybeVan.Xna.Descriptors.UI;

namespace SybeVan.Xna
{
    public class TWMorphableFloat
    {
        private float m_StartValue;
        private float m_StopValue;
        private float m_CurValue;

        private int m_RangeMin;
        /// <summary>
        /// Defaults to the range 0 to 100, with start and stop values of 0.
        /// </summary>
        private int m_RangeMax = 100;
        private int m_CurPos;

        private float m_PosAsFloat;

        public float Value
        {
            get { return m_CurValue; }
        }

        public int RangeMin
        {
            get { return m_RangeMin; }
        }

        public int RangeMax
        {
            get { return m_RangeMax; }
        }

        public float StartValue
        {
            get { return m_StartValue; }
        }

        public float StopValue
        {
            get { return m_StopValue; }
        }

        public void SetRange(float p_StartF, float p_StopF, int p_Start, int p_Stop)
        {
            m_StartValue = p_StartF;
            m_StopValue = p_StopF;
            m_RangeMin = p_Start;
            m_RangeMax = p_Stop;
        }

        public void SetPosition(int p_Pos)
        {
            // When min equals max, every position falls into one of these two branches, so the
            // division below never sees zero.
            if (p_Pos <= m_RangeMin)
            {
                m_CurPos = m_RangeMin;
                m_CurValue = m_StartValue;
                m_PosAsFloat = 0f;
                return;
            }
            if (p_Pos >= m_RangeMax)
            {
                m_CurPos = m_RangeMax;
                m_CurValue = m_StopValue;
                m_PosAsFloat = 1f;
                return;
            }

            m_CurPos = p_Pos;
            // Example: with range 0 to 100, values 2 to 4 and position 25, the fraction is 0.25
            // and the value is 2 × 0.75 + 4 × 0.25 = 2.5.
            m_PosAsFloat = m_CurPos - m_RangeMin;
            m_PosAsFloat /= (m_RangeMax - m_RangeMin);
            m_CurValue = m_StartValue * (1f - m_PosAsFloat) + m_StopValue * m_PosAsFloat;
        }

        public void IncPosition()
        {
            // Steps from the clamped current position, so repeated calls stay at the range ends.
            SetPosition(m_CurPos + 1);
        }

        public void DecPosition()
        {
            SetPosition(m_CurPos - 1);
        }
    }
}
