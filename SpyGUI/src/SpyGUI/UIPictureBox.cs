/*
 * Draws a frame, then stretches its Picture texture over the frame's X, Y, Width and Height and
 * draws its Text on top; when Picture is null, neither the texture nor the text is drawn.
 */
using UnityEngine;

namespace SpyGUI
{
    public class UIPictureBox : UIFrame
    {
        #region Constructor

        public UIPictureBox(UIFrame Owner, params UIPositionParameter[] positionParameters)
            : base(Owner, positionParameters)
        {
            Picture = null;
        }

        /// <summary>
        /// Attaches the box to UIManager.RootObject, so a UIManager must have woken first.
        /// </summary>
        public UIPictureBox(params UIPositionParameter[] positionParameters)
            : this(UIManager.RootObject, positionParameters)
        {
        }
        #endregion

        #region Public Properties
        public Texture Picture { get; set; }
        #endregion

        #region Public Functions
        protected override void Render()
        {
            base.Render();

            if (Picture != null)
            {
                GUI.DrawTexture(new Rect(X, Y, Width, Height), Picture);
                GUI.Label(new Rect(X, Y, Width, Height), Text);
            }
        }

        #endregion
    }
}
