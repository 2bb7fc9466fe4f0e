using Microsoft.Xna.Framework;

namespace SybeVan.Xna.gfx2d
{
    //
    // This class represents a quad (rectangle) value that smoothly changes
    // between a start and a stop value. It maps an integer position range
    // (set by SetRange) to these two values and interpolates in between.
    //
    // mainly used to move bars, forexample the health or mana bar,
    // smoothly indicating lose or gain of value
    // 
    public class TWMorphableQuad : TWObject
    {
        private Vector4 m_StartValue;
        private Vector4 m_StopValue;
        private Vector4 m_CurValue;

        private int m_RangeMin = 0;
        private int m_RangeMax = 100;

        private int m_CurPos = 0;
        private float m_PosAsFloat = 0.0f;

        //
        // accessor properties
        //
        public Rectangle ValueAsRect
        {
            get
            {
                return new Rectangle(
                    (int)m_CurValue.X,
                    (int)m_CurValue.Y,
                    (int)m_CurValue.Z,
                    (int)m_CurValue.W);
            }
        }

        public Vector4 Value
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

        public Vector4 StartValue
        {
            get { return m_StartValue; }
        }

        public Vector4 StopValue
        {
            get { return m_StopValue; }
        }

        /// <summary>
        /// p_Start is mapped to p_StartF and p_Stop to p_StopF. The current value is not recomputed
        /// until SetPosition is called again.
        /// </summary>
        public void SetRange(Vector4 p_StartF, Vector4 p_StopF,
                             int p_Start, int p_Stop)
        {
            m_StartValue = p_StartF;
            m_StopValue = p_StopF;
            m_RangeMin = p_Start;
            m_RangeMax = p_Stop;
        }

        public void SetRange(Rectangle p_StartF, Rectangle p_StopF,
                             int p_Start, int p_Stop)
        {
            m_StartValue = new Vector4(p_StartF.X, p_StartF.Y, p_StartF.Width, p_StartF.Height);
            m_StopValue = new Vector4(p_StopF.X, p_StopF.Y, p_StopF.Width, p_StopF.Height);
            m_RangeMin = p_Start;
            m_RangeMax = p_Stop;
        }

        /// <summary>
        /// Example: range 0..100 from width 0 to width 200, so position 25 gives t = 0.25 and width
        /// 50.
        /// </summary>
        public void SetPosition(int p_Pos)
        {
            // clamp pos to [m_Range]
            if (p_Pos <= m_RangeMin)
            {
                // Clamping is checked before interpolating, so a zero-width range (min == max)
                // never divides by zero.
                m_CurPos = m_RangeMin;
                m_CurValue = m_StartValue;
                m_PosAsFloat = 0.0f;
            }
            else if (p_Pos >= m_RangeMax)
            {
                m_CurPos = m_RangeMax;
                m_CurValue = m_StopValue;
                m_PosAsFloat = 1.0f;
            }
            else
            {
                // pos in range

                // calc float pos
                m_CurPos = p_Pos;
                // Done as a float from the start, so the division is not integer division.
                m_PosAsFloat = m_CurPos - m_RangeMin;
                m_PosAsFloat /= m_RangeMax - m_RangeMin;
                m_CurValue = Vector4.Lerp(m_StartValue, m_StopValue, m_PosAsFloat);
            }
        }

        public void IncPosition()
        {
            SetPosition(m_CurPos + 1);
        }

        public void DecPosition()
        {
            SetPosition(m_CurPos - 1);
        }
    }
}
