/*
 * Writes an object to a file as XML, and reads one back, using an XmlSerializer built for the
 * given type. XMLSerializeTo creates or truncates the file, closes it in all cases, and lets
 * serializer exceptions reach the caller. XMLDeserializeFrom returns false when the file is
 * missing or cannot be read as the type, and p_Object is then null.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace SybeVan.io
{
  public sealed class TWIOHelper
  {
    #region Serialisation
    public static bool XMLSerializeTo( object p_Object, Type p_Type, String p_Path)
    {
      FileStream fs = System.IO.File.Open( p_Path, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite );
      if( fs == null ) // FC
      {
        return false;
      }

      try
      {
        XmlSerializer serializer = new XmlSerializer( p_Type );
      
        serializer.Serialize( fs, p_Object );
      }
      finally
      {
        fs.Close();
      }

      return true;
    }

    public static bool XMLDeserializeFrom( out object p_Object, Type p_Type, String p_Path )
    {
      p_Object = null;

      if( System.IO.File.Exists( p_Path ) == false ) // FC
      {
        return false;
      }

      // The existence check above runs first, so OpenOrCreate here opens an existing file. An
      // exception from File.Open still reaches the caller.
      FileStream fs = System.IO.File.Open( p_Path, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read );
      try
      {
        XmlSerializer serializer = new XmlSerializer( p_Type );
      
        p_Object = serializer.Deserialize( fs );
      }
      catch( Exception ) // FC
      {
        p_Object = null;
      }

      fs.Close();
      
      return p_Object != null;
    }
    #endregion
  }
}
