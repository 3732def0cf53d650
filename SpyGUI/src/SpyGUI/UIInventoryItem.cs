/*
 * A draggable picture that sits in inventory slots. Pressing it lifts it to the root frame and
 * empties its slot, and ObjectOnGUI then moves it by the pointer's movement. Releasing drops it on
 * the empty slot under the pointer if that slot's handlers accept it, and otherwise returns it to
 * its previous slot. After a release it ends centered in lastSlot, anchored to that slot's top and
 * left edges.
 */
using System.Linq;
using UnityEngine;

namespace SpyGUI
{
    class UIInventoryItem : UIPictureBox
    {
        private bool dragging = false;

        private float prevMouseX;
        private float prevMouseY;

        private UIInventorySlot lastSlot;

        /// <summary>
        /// Registers itself as the slot's item; LockItem false lets it be dragged.
        /// </summary>
        public UIInventoryItem(int Width, int Height, UIInventorySlot ItemSlot)
            : base(ItemSlot, GetPositionParameters(Width, Height, ItemSlot))
        {
            lastSlot = ItemSlot;
            lastSlot.CurrentItem = this;
            LockItem = false;

            MouseDown += new MouseDownEventHandler(UIInventoryItem_MouseDown);
            MouseUp += new MouseUpEventHandler(UIInventoryItem_MouseUp);
        }

        /// <summary>
        /// Width and height scale with the vertical screen factor, and the item's top and left
        /// edges sit on the slot's inner edges with no offset.
        /// </summary>
        public static UIPositionParameter[] GetPositionParameters(int Width, int Height, UIInventorySlot ItemSlot)
        {
            UIPositionParameter[] parameters = new UIPositionParameter[4];
            parameters[0] = UIPositionParameter.SetWidth(Width, ScaleType.VerticalScale);
            parameters[1] = UIPositionParameter.SetHeight(Height, ScaleType.VerticalScale);
            parameters[2] = UIPositionParameter.AnchorToSideParameter(ItemSlot, AnchorSide.Top, AnchorToSideType.Inner, 0);
            parameters[3] = UIPositionParameter.AnchorToSideParameter(ItemSlot, AnchorSide.Left, AnchorToSideType.Inner, 0);

            return parameters;
        }

        /// <summary>
        /// Moves the item only if NewSlot is empty; otherwise nothing changes. After a move the
        /// item is centered: a slot 100 wide holding an item 80 wide gives RelativeX 10.
        /// </summary>
        public void ChangeSlot(UIInventorySlot NewSlot)
        {
            if (NewSlot.CurrentItem == null)
            {
                lastSlot.CurrentItem = null;
                lastSlot = NewSlot;
                NewSlot.CurrentItem = this;
                AnchorToSlot();
                ChangeOwner(ItemSlot);
                RelativeX = (ItemSlot.Width - Width) / 2.0f;
                RelativeY = (ItemSlot.Height - Height) / 2.0f;
            }
        }

        // Points the Top and Left parameters at the slot that now holds the item.
        private void AnchorToSlot()
        {
            // ToList copies the matching parameters first, because removing and re-adding them
            // changes positionParameters during the loop.
            foreach (var parameter in positionParameters.Where(x => x.anchorTo != null).ToList())
            {
                RemovePositionParameter(parameter);
                parameter.anchorTo = lastSlot;
                AddPositionParameter(parameter);
            }
        }

        public void ReconfigureCoordinates()
        {
            RelativeX = (ItemSlot.Width - Width) / 2.0f;
            RelativeY = (ItemSlot.Height - Height) / 2.0f;
        }

        public UIInventorySlot ItemSlot
        {
            get
            {
                return lastSlot;
            }
        }

        /// <summary>
        /// While dragging, adds the pointer's movement since the last GUI call to the item's
        /// position.
        /// </summary>
        protected override void ObjectOnGUI()
        {
            if (dragging)
            {
                RelativeX += RelativeMouseX - prevMouseX;
                RelativeY += RelativeMouseY - prevMouseY;

                prevMouseX = RelativeMouseX;
                prevMouseY = RelativeMouseY;
            }
        }

        protected override void Render()
        {
            base.Render();
        }

        private void UIInventoryItem_MouseDown(object sender, MouseEventArgs e)
        {
            if (!LockItem)
            {
                dragging = true;

                prevMouseX = RelativeMouseX;
                prevMouseY = RelativeMouseY;

                // Moving to the root puts the item at the front of the root's children while it is
                // dragged.
                ChangeOwner(UIManager.RootObject);
                lastSlot.CurrentItem = null;
            }
        }

        private void UIInventoryItem_MouseUp(object sender, MouseEventArgs e)
        {
            if (!LockItem)
            {
                dragging = false;

                // Mouse y counts up from the bottom of the screen, so it is flipped here. The item
                // itself is ignored so the search finds what lies under it. Only frames whose
                // exact type is UIInventorySlot count as targets.
                UIFrame slot = UIManager.RootObject.GetFrontObject(Input.mousePosition.x, Screen.height - Input.mousePosition.y, this);
                // if the inventory item has been dragged to an empty slot
                if (slot != null && typeof(UIInventorySlot) == slot.GetType())
                {
                    UIInventorySlot newSlot = (UIInventorySlot)slot;
                    if (newSlot.CurrentItem == null)
                    {
                        if (newSlot.OnItemAttach(this))
                        {
                            newSlot.CurrentItem = this;
                            ChangeOwner(newSlot);
                            lastSlot = newSlot;
                            AnchorToSlot();
                            newSlot.OnItemAttachDone();
                        }
                        else
                        {
                            ChangeOwner(lastSlot);
                        }
                    }
                    else
                    {
                        ChangeOwner(lastSlot);
                    }
                }
                else
                {
                    ChangeOwner(lastSlot);
                }

                // Whichever branch ran, lastSlot now holds the item and the item is centered in
                // it.
                lastSlot.CurrentItem = this;
                RelativeX = (ItemSlot.Width - Width) / 2.0f;
                RelativeY = (ItemSlot.Height - Height) / 2.0f;
            }
        }

        public bool LockItem
        {
            get;
            set;
        }
    }
}
