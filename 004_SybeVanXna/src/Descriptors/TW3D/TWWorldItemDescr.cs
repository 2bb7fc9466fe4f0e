/*
 * Declares an internal descriptor class that has no members and no behaviour of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


using SybeVan.Xna.TW3D.Cameras;
using SybeVan.Xna.TW3D.Lights;

namespace SybeVan.Xna.Descriptors.TW3D
{
  class TWWorldItemDescr
  {
  }
}
