/*
 * Tracks an integer position inside a range, together with the colour blended linearly between a
 * start and a stop colour at that position. SetRange has to be called first and resets the
 * position to the range start. SetPosition clamps to the range ends, and IncPosition and
 * DecPosition move by one step.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SybeVan.Xna
{
  public class TWMorphableColor
  {
    #region Member variables
    private Color          m_StartValue; // Start color
    private Color          m_StopValue;  // Stop color
    private Color          m_CurValue;   // Current value
    private int            m_RangeMin;   // Min Range for the lerping
    private int            m_RangeMax;   // Max Range for the lerping
    private int            m_CurPos;     // Current position
    private float          m_PosAsFloat; // 0->1 position value
    #endregion

    #region Properties
    public Color           Value
    {
      get
      {
        return m_CurValue;
      }
    }
    #endregion
    #region Methods

    public void SetRange(Color p_StartC, Color p_StopC, int p_Start, int p_Stop)
    {
      m_CurValue = m_StartValue = p_StartC;
      m_StopValue               = p_StopC;
      m_CurPos   = m_RangeMin   = p_Start;
      m_RangeMax                = p_Stop;
      m_PosAsFloat              = 0;
    }

    /// <summary>
    /// Positions at or below the start give the start colour, and positions at or above the stop
    /// give the stop colour. In between, with range 0 to 10, black to white, position 5 gives 0.5
    /// and a mid grey from Color.Lerp. When start equals stop, every position takes one of the two
    /// clamps, so the division is never reached.
    /// </summary>
    public void SetPosition(int p_Pos)
    {
      if( p_Pos <= m_RangeMin ) // FC
      {
        m_CurPos   = m_RangeMin;
        m_CurValue = m_StartValue;
        m_PosAsFloat = 0.0f;
        return;
      }
      else if( p_Pos >= m_RangeMax ) // FC
      {
        m_CurPos   = m_RangeMax;
        m_CurValue = m_StopValue;
        m_PosAsFloat = 1.0f;
        return;
      }

      m_CurPos = p_Pos;

      // Convert to a value between 0 and 1
      m_PosAsFloat  = (float)m_CurPos - m_RangeMin;
      m_PosAsFloat /= (float)m_RangeMax - m_RangeMin;

      m_CurValue = Color.Lerp( m_StartValue, m_StopValue, m_PosAsFloat);
    }

    /// <summary>
    /// Stops at the range end, so repeated calls settle on the stop colour.
    /// </summary>
    public void IncPosition()
    {
      if( m_CurPos < m_RangeMax ) // FC
      {
        SetPosition( m_CurPos + 1 );
      }
    }

    /// <summary>
    /// Stops at the range start, so repeated calls settle on the start colour.
    /// </summary>
    public void DecPosition()
    {
      if( m_CurPos > m_RangeMin ) // FC
      {
        SetPosition( m_CurPos - 1 );
      }
    }
    #endregion
  }
}
