/*
 * Kinds of asset the selector recognises; Unknown until a load succeeds.
 */
namespace AssetPlayer
{
    public enum AssetType
    {
        Unknown,
        Texture2D,
        TextureCube,
        Model,
        SpriteFont

    }
}
