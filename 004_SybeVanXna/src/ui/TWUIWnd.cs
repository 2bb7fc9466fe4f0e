/*
 * Tracks a window's visibility through four states. Show and Hide only start a transition when the
 * window is Hidden or Displayed, and OnDisplayed and OnHidden complete it. A window counts as
 * visible during either transition, but it is displayed only after OnDisplayed has run.
 * SetPosition can also take its rectangle from a layout item descriptor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SybeVan.Xna.Descriptors.UI;

namespace SybeVan.Xna.ui
{
    public class TWUIWnd : TW2DSprite
    {
        protected TWUIWndState m_WndState = TWUIWndState.Hidden;

        public virtual void OnDisplayed()
        {
             m_WndState = TWUIWndState.Displayed;
        }

        public virtual void OnHidden()
        {
            m_WndState = TWUIWndState.Hidden;
        }

        public virtual void Show()
        {
            if (m_WndState == TWUIWndState.Hidden)
                 m_WndState = TWUIWndState.Activating;
        }

        public virtual void Hide()
        {
            if (m_WndState == TWUIWndState.Displayed)
                 m_WndState = TWUIWndState.Deactivating;
        }

        public bool IsVisible()
        {
            return (m_WndState != TWUIWndState.Hidden);
        }

        public bool IsDisplayed()
        {
            return (m_WndState == TWUIWndState.Displayed);
        }


        public void SetPosition(TWLayoutItemDescr p_Descr)
        {
            SetPosition(p_Descr.Position.X, p_Descr.Position.Y,
                        p_Descr.Position.Width, p_Descr.Position.Height);
        }
    }
}
