using System;

namespace SpyGUI
{
    /// <summary>
    /// The mouse button and the mouse position (origin bottom left) of a mouse event.
    /// </summary>
    public class MouseEventArgs : EventArgs
    {
        #region Constructor
        public MouseEventArgs(int Button, float X, float Y)
        {
            this.Button = Button;
            this.X = X;
            this.Y = Y;
        }
        #endregion

        #region Public Properties
        public int Button { get; private set; }
        public float X { get; private set; }
        public float Y { get; private set; }
        #endregion
    }
}
