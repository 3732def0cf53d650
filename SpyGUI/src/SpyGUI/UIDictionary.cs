namespace SpyGUI
{
    /// <summary>
    /// A frame whose children are its pages, shown one at a time. The first page added is the
    /// shown one and later pages start hidden; ShowPage switches between them by name.
    /// </summary>
    public class UIDictionary : UIFrame
    {
        #region Private Fields
        private UIDictionaryPage currentPage;
        #endregion

        #region Constructor
        public UIDictionary(UIFrame Owner, params UIPositionParameter[] positionParameters)
            : base(Owner, positionParameters)
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Hides the shown page and calls its OnDeactivate, then shows the named page and calls its
        /// OnActivate. An unknown name, or the page already shown, changes nothing.
        /// </summary>
        public void ShowPage(string pageName)
        {
            UIDictionaryPage page = (UIDictionaryPage)UIChildrenList.Find(x => x.Name == pageName);
            if (page == null || page == currentPage)
            {
                return;
            }

            if (currentPage != null)
            {
                currentPage.Enabled = false;
                currentPage.OnDeactivate();
            }

            currentPage = page;
            page.Enabled = true;
            page.OnActivate();
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// A page is added from inside its own constructor, so the first page is made the shown
        /// one without an OnActivate call.
        /// </summary>
        internal override void AddChild(UIFrame Child)
        {
            base.AddChild(Child);

            if (currentPage == null)
            {
                currentPage = (UIDictionaryPage)Child;
            }
            else
            {
                Child.Enabled = false;
            }
        }

        internal override void RemoveChild(UIFrame Child)
        {
            base.RemoveChild(Child);

            if (Child == currentPage)
            {
                currentPage = null;
            }
        }
        #endregion
    }
}
