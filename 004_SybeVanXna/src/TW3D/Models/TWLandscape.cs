/*
 * Builds a drawable terrain mesh from a heightmap texture, where each pixel's red channel becomes
 * a height from 0 to 1. Init loads four blend textures and the effect. It then loads the height
 * field from the descriptor's path if none is held yet and calls InitGeometry, which turns the
 * field into a vertex grid from about -1 to 1 in X and Z with normals, texture weights and two
 * triangles per cell. Draw feeds the camera matrices, textures and a light direction to the
 * MultiTextured technique and draws the whole grid. FromDescr only stores paths, so it has to run
 * before Init for them to take effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using SybeVan.Xna.TW3D.CustomVertex;

using SybeVan.Xna;
using SybeVan.Xna.Descriptors;
using SybeVan.Xna.Descriptors.TW3D;

namespace SybeVan.Xna.TW3D.Models
{
  /// <summary>
  /// One height-field sample. SetFromColor fills only m_Height, mapping red 0–255 to 0–1 (R = 51
  /// gives 0.2), and leaves both tag fields at zero.
  /// </summary>
  public class MapInfo
  {
    public float m_Height = 0;
    public int   m_BTag   = 0;
    public int   m_GTag   = 0;

    public MapInfo(Color p_Color)
    {
      SetFromColor(p_Color);
    }

    public void SetFromColor( Color p_Color )
    {
      m_Height = (float)p_Color.R;
      m_Height /= 255.0f;
    }
  };

  public class TWLandscape : TWModel
  {
    #region Members
    protected List<MapInfo>   m_Tags         = new List<MapInfo>();

    /// <summary>
    /// Holds m_Width * m_Height samples, with grid row y starting at index m_Width * y.
    /// </summary>
    protected MapInfo[]       m_HeighField;
    protected int             m_Height;
    protected int             m_Width;

    protected float           m_BaseScale    = 1.0f;

    // Texture data for rendering
    protected Texture2D       m_Texture0;
    protected Texture2D       m_Texture1;
    protected Texture2D       m_Texture2;
    protected Texture2D       m_Texture3;

    /// <summary>
    /// Resource names passed to ResMgr in Init. The constructors set the defaults and FromDescr can
    /// replace them.
    /// </summary>
    protected String          m_TexturePath0;
    protected String          m_TexturePath1;
    protected String          m_TexturePath2;
    protected String          m_TexturePath3;
    protected String          m_ShaderPath;

    /// <summary>
    /// When this is empty, Init loads no field and InitGeometry then fails.
    /// </summary>
    protected String          m_HeightMapPath = "";

    // Geometry data
    private TWLandScapeVertex[]      m_Vertices;
    private VertexBuffer      m_VB;
    private IndexBuffer       m_IB;
    #endregion
    

    #region Constructors
    public TWLandscape( TWWorld p_World )
      :base( p_World )
    {
      CastReflection = true;
      CastRefraction = true;
      m_ShaderPath    = "twlandscape";
      m_TexturePath0  = "sand";
      m_TexturePath1  = "grass";
      m_TexturePath2  = "rock";
      m_TexturePath3  = "snow";
    }

    public TWLandscape()
    {
      CastReflection = true;
      CastRefraction = true;
      m_ShaderPath    = "twlandscape";
      m_TexturePath0  = "sand";
      m_TexturePath1  = "grass";
      m_TexturePath2  = "rock";
      m_TexturePath3  = "snow";
    }
    #endregion

    #region Serialisation
    /// <summary>
    /// A texture key missing from the descriptor keeps the constructor's default. A present key
    /// uses sand as the GetParam fallback for all four slots.
    /// </summary>
    public override bool FromDescr( TWBaseDescriptor p_Descr ) 
    {
      if( p_Descr.HasParam("texture0"))
      {
        m_TexturePath0 = p_Descr.GetParam("texture0", "sand" );
      }
      if( p_Descr.HasParam("texture1"))
      {
        m_TexturePath1 = p_Descr.GetParam("texture1", "sand");
      }
      if( p_Descr.HasParam("texture2"))
      {
        m_TexturePath2 = p_Descr.GetParam("texture2", "sand");
      }
      if( p_Descr.HasParam("texture3"))
      {
        m_TexturePath3 = p_Descr.GetParam("texture3", "sand");
      }

      if( p_Descr.HasParam("heightmap"))
      {
        m_HeightMapPath = p_Descr.GetParam( "heightmap", "" );
      }

      return base.FromDescr( p_Descr );
    }
    #endregion

    #region HightField
    // Load a HeightField
    public bool LoadHighField( String p_FileName)
    {
      // Load the raw data from the pixel color of the file and put it into the heightfield
      Texture2D heightMap = TWObject.ResMgr.LoadTexture( p_FileName );

      if( heightMap == null )
      {
        TWObject.Logs.TraceError( "Could not load the heightmap from: " + p_FileName );
        return false;
      }

      m_HeightMapPath = p_FileName;

      // Reached only after a texture was loaded. The old field is replaced by one sample per
      // pixel, and the result reports whether the width is non-zero.
      m_HeighField = new MapInfo[ heightMap.Width * heightMap.Height ];

      // Now loop through it and use the colors accordingly
      Color[] colors = new Color[ heightMap.Width * heightMap.Height ];

      heightMap.GetData<Color>( colors );

      m_Width  = heightMap.Width;
      m_Height = heightMap.Height;

      for( int y=0; y<m_Height; ++y)
      {
        for( int x=0; x<m_Width; ++x)
        {
          // Reads image rows bottom-up: with height 4, grid row 0 takes image row 3 and grid row 3
          // takes image row 0.
          MapInfo i = new MapInfo( colors[ m_Width*(m_Height-(y+1)) + x ] );
          m_HeighField[ m_Width*y + x ] = i;
          if( i.m_BTag > 0 || i.m_GTag > 0 )
          {
            m_Tags.Add( i );
          }
        }
      }

      return (m_Width != 0);
    }

    /// <summary>
    /// Replaces each interior sample with a weighted mean: weight 1 for itself and 2 for each of
    /// its 8 neighbours, divided by 17 = 1 + 8 × 2. Border rows and columns are left unchanged.
    /// Smoothing runs in place, so the neighbours to the left and above are already smoothed when a
    /// sample is computed.
    /// </summary>
    public void SmoothHighField()
    {
      float temp;
      int index;

      for( int y=1; y<m_Height-1; ++y )
        for( int x=1; x<m_Width-1; ++x )
        {
          index = (m_Width*y + x);
          temp  = m_HeighField[ index ].m_Height;
          temp += 2 * m_HeighField[ index +       1 ].m_Height;
          temp += 2 * m_HeighField[ index -       1 ].m_Height;
          temp += 2 * m_HeighField[ index + m_Width ].m_Height;
          temp += 2 * m_HeighField[ index - m_Width ].m_Height;
          temp += 2 * m_HeighField[ index + m_Width - 1 ].m_Height;
          temp += 2 * m_HeighField[ index + m_Width + 1 ].m_Height;
          temp += 2 * m_HeighField[ index - m_Width - 1].m_Height;
          temp += 2 * m_HeighField[ index - m_Width + 1].m_Height;
          temp /= 17;
          m_HeighField[ index ].m_Height = temp;
        }
    }

    /// <summary>
    /// Has no bounds check. X must be in 0..m_Width-1 and Z in 0..m_Height-1, or the index lands in
    /// another row or outside the array.
    /// </summary>
    public float GetHeight( int p_X, int p_Z)
    {
      return m_HeighField[ m_Width*p_Z + p_X].m_Height;
    }
    #endregion

    #region Geometry
    /// <summary>
    /// Needs a field from LoadHighField and fails with a logged error while width or height is
    /// zero.
    /// </summary>
    public bool InitGeometry()
    {
      int i = 0;

      if( m_Width == 0 || m_Height == 0 )
      {
        TWObject.Logs.TraceError("TWLandscape::InitGeometry cannot be called before LoadHeighMap");
        return false;
      }

      m_Vertices  = new TWLandScapeVertex[ m_Width * m_Height ];

      for(int x=0; x < m_Width; ++x)
      {
        // Maps x to the range from -1 to just under 1. With width 256, x = 0 gives -1, x = 128
        // gives 0 and x = 255 gives 127/128.
        float sx = x - (m_Width>>1);
        sx/=(m_Width>>1);

        for( int z=0; z < m_Height; ++z )
        {
          float sz = z - (m_Height>>1);
          sz/=(m_Height>>1);
          float tx;
          float ty;

          i = x + z * m_Width;
          // Texture coordinates run from -20 to nearly 20, so they span 40 units across the grid.
          tx = 20 * sx;
          ty = 20 * sz;

          float height = GetHeight( x, z );

          // Z is negated, so grid rows with higher z lie toward negative world Z.
          m_Vertices[i].Position = new Vector3( sx, height, -sz );

          // Only interior vertices have all eight neighbours, so only they get a normal computed
          // here.
          if( x > 0 && x < m_Width - 1 && z > 0 && z < m_Height - 1)
          {
            float n1 = GetHeight(x - 1, z - 1);
            float n2 = GetHeight(x    , z - 1);
            float n3 = GetHeight(x + 1, z - 1);
            float n4 = GetHeight(x - 1, z    );
            float n5 = GetHeight(x + 1, z    );
            float n6 = GetHeight(x - 1, z + 1);
            float n7 = GetHeight(x    , z + 1);
            float n8 = GetHeight(x + 1, z + 1);

            // Sobel-style slopes in X and Z with Y fixed at 1. Flat ground with all neighbours
            // equal gives X = Z = 0, so the normalised result is (0, 1, 0).
            m_Vertices[ i ].Normal.X = (2*(n4-n5) + (n1+n6) - (n3+n8));
            m_Vertices[ i ].Normal.Y = 1;
            m_Vertices[ i ].Normal.Z = (2*(n7-n2) + (n6+n8) - (n1+n3));
            m_Vertices[ i ].Normal.Normalize();
          }

          m_Vertices[i].TextureCoordinate.X = tx;
          m_Vertices[i].TextureCoordinate.Y = ty;

          // we calucalte here the blending factors for all vertex' depending on height levels:
          // low, mid-low, mid-high, high.

          m_Vertices[i].TexWeights.X = MathHelper.Clamp( 1.0f - Math.Abs( height - 0.0f ) * 2.0f, 0, 1 );
          // Each weight is a tent that peaks at 1 on its own level. Grass, rock and snow reach 0
          // at 0.25 either side of their levels, and sand reaches 0 at height 0.5. For example,
          // height 0.4 gives sand 0.2, grass 0.6, rock 0.6 and snow 0, and the weights are not
          // normalised here.
          m_Vertices[i].TexWeights.Y = MathHelper.Clamp( 1.0f - Math.Abs( height - 0.3f ) * 4.0f, 0, 1 );
          m_Vertices[i].TexWeights.Z = MathHelper.Clamp( 1.0f - Math.Abs( height - 0.5f ) * 4.0f, 0, 1 );
          m_Vertices[i].TexWeights.W = MathHelper.Clamp( 1.0f - Math.Abs( height - 0.7f ) * 4.0f, 0, 1 );
        }
      }

      // The vertex buffer holds the grid in x + z * m_Width order, the same order as the height
      // field.
      m_VB = new VertexBuffer( TWObject.GfxDevice, typeof(TWLandScapeVertex), m_Width * m_Height, BufferUsage.None);
      m_VB.SetData<TWLandScapeVertex>( m_Vertices );

      // Two triangles per cell. With corners a = x + y·W, b = a + 1, c = a + W and d = c + 1, the
      // triangles are d,b,a and d,a,c. For W = 3, cell (0,0) gives 4,1,0 and 4,0,3.
      int[] indices = new int[(m_Width-1)*(m_Height-1)*6];
      for(int x=0; x < m_Width-1; x++)
      {
        for(int y=0; y < m_Height-1; y++)
        {
          indices[ (x + y * (m_Width-1)) * 6 ]     = x+1 + (y+1) * m_Width;
          indices[ (x + y * (m_Width-1)) * 6 + 1 ] = x+1 + y * m_Width;
          indices[ (x + y * (m_Width-1)) * 6 + 2 ] = x +   y * m_Width;
          indices[ (x + y * (m_Width-1)) * 6 + 3 ] = x+1 + (y+1) * m_Width;
          indices[ (x + y * (m_Width-1)) * 6 + 4 ] = x +   y * m_Width;
          indices[ (x + y * (m_Width-1)) * 6 + 5 ] = x   + (y+1) * m_Width;
        }
      }

      m_IB = new IndexBuffer( TWObject.GfxDevice, IndexElementSize.ThirtyTwoBits, 4 * (m_Width-1) * (m_Height-1) * 6, BufferUsage.WriteOnly);
      m_IB.SetData<int>( indices );

      return true;
    }
    #endregion

    #region Virtual methods
    /// <summary>
    /// Textures and the effect are loaded again on every call.
    /// </summary>
    public override bool Init()
    {
      // Load the textures
      m_Texture0 = TWObject.ResMgr.LoadTexture( m_TexturePath0 );
      m_Texture1 = TWObject.ResMgr.LoadTexture( m_TexturePath1 );
      m_Texture2 = TWObject.ResMgr.LoadTexture( m_TexturePath2 );
      m_Texture3 = TWObject.ResMgr.LoadTexture( m_TexturePath3 );

      m_Effect = TWObject.ResMgr.LoadEffect( m_ShaderPath );

      // Loads from the descriptor path only when no field is held, so a field loaded earlier
      // through LoadHighField is kept.
      if( m_HeighField == null && m_HeightMapPath != "" )
      {
        LoadHighField( m_HeightMapPath );
      }

      // Without a height field there is no geometry, and Init fails.
      return InitGeometry();
    }

    public override void Draw(GameTime p_time)
    {
      // Nothing is drawn until InitGeometry has built the vertex buffer.
      if( Visible == false || m_VB == null )
      {
        return;
      }

      // Find LightDirection
      Vector3 _temp = new Vector3(-0.5f, -0.5f, -0.5f);
      // The direction points from the first light in the world to the landscape's position.
      // Without lights, the fixed diagonal above is used.
      if(m_World.Lights.Count > 0)
      {
        _temp = this.Position - m_World.Lights[0].Position;
      }
      _temp.Normalize();

      // Set valid FX parameters here!!
      m_Effect.Parameters["xView"].SetValue( m_World.m_ActiveCam.m_ViewMatrix );
      m_Effect.Parameters["xProjection"].SetValue( m_World.m_ActiveCam.m_ProjMatrix );
      m_Effect.Parameters["xWorld"].SetValue( m_WorldMatrix );
      m_Effect.Parameters["xTexture0"].SetValue( m_Texture0 );
      m_Effect.Parameters["xTexture1"].SetValue( m_Texture1 );
      m_Effect.Parameters["xTexture2"].SetValue( m_Texture2 );
      m_Effect.Parameters["xTexture3"].SetValue( m_Texture3 );
      m_Effect.Parameters["xEnableLighting"].SetValue( true );
      m_Effect.Parameters["xAmbient"].SetValue( 0.3f );
      m_Effect.Parameters["xLightDirection"].SetValue( _temp );

      // Depth and culling are device-wide state, so they are set on every draw rather than once.
      TWObject.GfxDevice.DepthStencilState   = DepthStencilState.Default;
      TWObject.GfxDevice.RasterizerState     = RasterizerState.CullCounterClockwise;

      m_Effect.CurrentTechnique = m_Effect.Techniques["MultiTextured"];

      foreach( EffectPass pass in m_Effect.CurrentTechnique.Passes)
      {
        pass.Apply();

        // set vertex and index buffer
        TWObject.GfxDevice.SetVertexBuffer( m_VB );
        TWObject.GfxDevice.Indices = m_IB;

        // Draws all Width × Height vertices as (W-1)(H-1)·2 triangles, so a 256 × 256 map gives
        // 130050.
        TWObject.GfxDevice.DrawIndexedPrimitives( PrimitiveType.TriangleList, 0, 0, (m_Width * m_Height), 0, (m_Width-1) * (m_Height-1) * 2 );
      }
    }
    #endregion
  }
}
