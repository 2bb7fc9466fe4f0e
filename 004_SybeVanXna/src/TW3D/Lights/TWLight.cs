/*
 * A renderable light that can carry a lens flare. FromDescr sets LensFlare from a lensflare
 * parameter. Init creates the flare only when LensFlare is true at that moment. Update then keeps
 * the flare at the light's position and hides it while LensFlare is off. Setting LensFlare to true
 * after Init creates no flare.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using SybeVan.Xna;

using Descr = SybeVan.Xna.Descriptors.TW3D;

namespace SybeVan.Xna.TW3D.Lights
{
  public class TWLight : TWRenderableObject
  {

    #region Members
    protected Models.TWLensFlare       m_LensFlare;
    #endregion

    #region Properties
    public bool LensFlare
    {
      get;
      set;
    }
    #endregion

    #region Constructors
    public TWLight() 
    { 
    }

    public TWLight( TWWorld p_World )
      :base( p_World )
    {
    }
    #endregion

    #region Serialisation

    public override bool FromDescr( Descriptors.TWBaseDescriptor p_Descr )
    {
      // A descriptor without the key leaves LensFlare as it was, and the false default applies
      // only when the key is present.
      if( p_Descr.HasParam( "lensflare" ) )
        LensFlare = p_Descr.GetParamAsBool("lensflare", false );
   
 
      return base.FromDescr( p_Descr );
    }
    #endregion

    #region Virtual methods
    public override bool Init()
    {
      if( LensFlare == true )
      {
        m_LensFlare = new Models.TWLensFlare( m_World );
        m_LensFlare.Init();
      }

      return base.Init();
    }

    public override void Update(GameTime p_GT)
    {
      // The flare made at Init follows the light, and is hidden while LensFlare is off.
      if( m_LensFlare != null )
      {
        m_LensFlare.Visible  = LensFlare;
        m_LensFlare.Position = Position;
      }

      base.Update( p_GT );
    }
    #endregion
  }
}
