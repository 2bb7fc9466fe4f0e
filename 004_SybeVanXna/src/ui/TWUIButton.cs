/*
 * A UI item that, while focused, turns a press of A, or otherwise Start, on any controller into a
 * command for its parent page. After each command, m_NextFocus is set to 10 and counted down once
 * per Update. It reaches 0 ten updates later, and only then can another command fire.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SybeVan.Xna;
using SybeVan.Xna.ui;

namespace SybeVan.Xna.ui
{
  public class TWUIButton : TWUIItem
  {
    #region Members
    public String Command = "";
    #endregion

    #region Constructors
    public TWUIButton( string p_Command, string p_Caption )
    {
      Command  = p_Command;
      Text     = p_Caption;
      Enabled  = true;
    }
    #endregion

    #region Virtual methods
    public override void Update(GameTime p_GT)
    {
      base.Update( p_GT );

      // process acton button. Can only be null or A
      if( HasFocus == true && m_NextFocus <= 0 )
      {
        // A is checked first, so a press of both A and Start in one update sends a single command.
        TWControllerType p = TWController.WhoPressedAButton();

        if( p != TWControllerType.NoOne )
        {
          OnCommand( p );
          m_NextFocus = 10;
        }
        else
        { 
          p = TWController.WhoPressedStartButton();

          if( p != TWControllerType.NoOne)
          {
            OnCommand( p );
            m_NextFocus = 10;
          }
        }
      }

      if (m_NextFocus > 0)
      {
        m_NextFocus--;
      }
    }

    #region Command handling
    /// <summary>
    /// Gets called when a command is executed.
    /// </summary>
    /// <param name="p_Player"></param>
    public virtual void OnCommand(TWControllerType p_Player)
    {
      // Only a TWUIPage parent receives the command, along with the button's Command string and
      // the controller that pressed. Any other parent gets nothing.
      if (Parent != null && Parent is TWUIPage)
      {
        ((TWUIPage)Parent).OnCommand(this.Command, p_Player);
      }
    }
    #endregion
    #endregion
  }
}
