/*
 * Keeps the game's sprites in a list and passes Init, Update and Draw to each in the order they
 * were added, so later items draw over earlier ones. Draw wraps all items in a single sprite batch
 * Begin and End, which TW2DSprite.Draw relies on.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SybeVan.Xna.ui
{
    /// <summary>
    /// Keeps the UI items that the game adds, and initialises, updates and draws them in turn.
    /// </summary>
    public class TWUIMgr : TWObject
    {
        protected List<TW2DSprite> m_Items = new List<TW2DSprite>();

        public virtual void Add(TW2DSprite p_Item)
        {
            m_Items.Add(p_Item);
        }

        public virtual void Remove(TW2DSprite p_Item)
        {
            m_Items.Remove(p_Item);
        }

        public virtual void Init()
        {
            foreach (TW2DSprite l_Item in m_Items)
            {
                // The item's result is ignored; an item whose Init returns false stays in the
                // list.
                l_Item.Init();
            }
        }

        public virtual void Update(GameTime p_GT)
        {
            // Adding or removing an item from inside an item's Update would make this enumeration
            // throw.
            foreach (TW2DSprite l_Item in m_Items)
            {
                l_Item.Update(p_GT);
            }
        }

        public virtual void Draw(GameTime p_GT)
        {
            ResMgr.SpriteBatch.Begin();
            foreach (TW2DSprite l_Item in m_Items)
            {
                l_Item.Draw(p_GT);
            }
            ResMgr.SpriteBatch.End();
        }
    }
}
