using System;

namespace SpyGUI
{
    /// <summary>
    /// A frame that tracks the mouse in renderState: over it MouseOver, pressed MouseDown, released
    /// MouseOver again and away from it Normal. Subclasses draw by the state.
    /// </summary>
    public class UIButton : UIFrame
    {
        #region Public Enums
        public enum UIButtonRenderState
        {
            Normal,
            MouseOver,
            MouseDown,
        }
        #endregion

        #region Protected Fields
        protected UIButtonRenderState renderState = UIButtonRenderState.Normal;
        #endregion

        #region Constructor
        public UIButton(UIFrame Owner, params UIPositionParameter[] positionParameters)
            : base(Owner, positionParameters)
        {
        }
        #endregion

        #region Mouse Events
        internal override void OnMouseEnter(EventArgs e)
        {
            renderState = UIButtonRenderState.MouseOver;
            base.OnMouseEnter(e);
        }

        internal override void OnMouseLeave(EventArgs e)
        {
            renderState = UIButtonRenderState.Normal;
            base.OnMouseLeave(e);
        }

        internal override void OnMouseDown(MouseEventArgs e)
        {
            renderState = UIButtonRenderState.MouseDown;
            base.OnMouseDown(e);
        }

        internal override void OnMouseUp(MouseEventArgs e)
        {
            renderState = UIButtonRenderState.MouseOver;
            base.OnMouseUp(e);
        }
        #endregion
    }
}
