/*
 * Descriptor type that adds a Heightmap string to the renderable-object descriptor settings it
 * inherits.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using SybeVan.Xna.TW3D.Models;

namespace SybeVan.Xna.Descriptors.TW3D
{
  public class TWLODLandscapeDescr : TWRenderableObjectDescr
  {
    #region Properties
    public String Heightmap
    {
      get;
      set;
    }
    #endregion
  }
}
