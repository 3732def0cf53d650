/*
 * A picture frame that holds at most one inventory item through CurrentItem. It lets listeners
 * veto, or be told of, an item being dropped onto it.
 */
using System;
using UnityEngine;

namespace SpyGUI
{
    class UIInventorySlot : UIPictureBox
    {
        public delegate bool ItemAttachEventHandler(UIInventorySlot sender, UIInventoryItem item);
        public delegate void ItemAttachDoneEventHandler(UIInventorySlot sender, UIInventoryItem item);

        public event ItemAttachEventHandler ItemAttach;
        public event ItemAttachDoneEventHandler ItemAttachDone;

        public UIInventorySlot(params UIPositionParameter[] positionParameters) : this(UIManager.RootObject, positionParameters)
        { }

        public UIInventorySlot(UIFrame Owner, params UIPositionParameter[] positionParameters)
            : base(Owner, positionParameters)
        {
            CurrentItem = null;
        }

        public UIInventoryItem CurrentItem
        {
            get;
            set;
        }

        /// <summary>
        /// Calls the handlers in order and combines their answers with AND. Once one returns false,
        /// short-circuiting skips the rest. With no handlers the drop is accepted.
        /// </summary>
        internal bool OnItemAttach(UIInventoryItem Item)
        {
            bool result = true;
            if(ItemAttach != null)
            {
                Delegate[] list = ItemAttach.GetInvocationList();
                foreach(ItemAttachEventHandler del in list)
                {
                    result = result && del(this, Item);
                }
            }
            return result;
        }

        /// <summary>
        /// Sends CurrentItem, which the dropping item sets just before calling this.
        /// </summary>
        internal void OnItemAttachDone()
        {
            if (ItemAttachDone != null)
            {
                ItemAttachDone(this, CurrentItem);
            }
        }
    }
}
