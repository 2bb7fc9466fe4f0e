/*
 * Ties a player to a new controller of the given type and adds it to the shared Players list. The
 * first player created becomes MainPlayer. Update polls the controller each frame, while Init and
 * Draw do nothing at this level.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;


namespace SybeVan.Xna
{
  public class TWPlayer : TWObject
  {
    protected TWController  m_Controller;

    #region Properties
    /// <summary>
    /// Gets the index (ID), that is assigned the controller of the palyer.
    /// </summary>
    public PlayerIndex Index
    {
      get
      {
        // Casts the controller type straight to PlayerIndex, so the numeric value of the
        // controller type decides which index is reported.
        return (PlayerIndex)m_Controller.m_CType;
      }
    }

    /// <summary>
    /// Gets the assigned TWController object of the player.
    /// </summary>
    public TWController Controller
    {
      get
      {
        return m_Controller;
      }
    }
    #endregion
    #region Constructors
    public TWPlayer( TWControllerType p_Type )
    {
      m_Controller = new TWController( p_Type );
      Players.Add( this );
      if( MainPlayer == null ) // FC
      {
        MainPlayer = this;
      }
    }
    #endregion
    #region Methods
    public bool IsControllerConnected()
    {
      if( m_Controller == null ) // FC
      {
        return false;
      }

      return m_Controller.IsConnected;
    }

    /// <summary>
    /// Returns false outside trial mode. In trial mode it returns IsSignedIn, which returns true.
    /// </summary>
    public bool CanBuyTheGame()
    {
      if( Guide.IsTrialMode == false ) // FC
      {
        return false;
      }

      return IsSignedIn();
    }

    public bool IsSignedIn()
    {
      return true;
    }

    public virtual void Init()
    {
   
    }

    public virtual void Update( GameTime p_GT )
    {
      if( m_Controller != null )
      {
        m_Controller.Update();
      }
    }

    public virtual void Draw(GameTime p_GT )
    {
    }
    #endregion
  }
}
