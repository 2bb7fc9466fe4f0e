/*
 * A light type with no behaviour of its own. Both constructors pass straight through to TWLight,
 * which supplies the optional lens flare.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using SybeVan.Xna;

namespace SybeVan.Xna.TW3D.Lights
{
  public class TWOmniLight : TWLight
  {
    #region Constructors
    public TWOmniLight()
    {
    }

    public TWOmniLight( TWWorld p_World )
      :base( p_World )
    {
    }
    #endregion
  }
}
