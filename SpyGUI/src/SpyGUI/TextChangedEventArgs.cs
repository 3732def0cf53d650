using System;

namespace SpyGUI
{
    /// <summary>
    /// The new text of a changed text control.
    /// </summary>
    public class TextChangedEventArgs : EventArgs
    {
        #region Constructor
        public TextChangedEventArgs(string Text)
        {
            this.Text = Text;
        }
        #endregion

        #region Public Properties
        public string Text { get; private set; }
        #endregion
    }
}
