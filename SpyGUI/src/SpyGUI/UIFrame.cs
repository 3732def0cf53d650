/*
 * Base node of a tree of GUI frames. Each frame has an owner and a child list whose index 0 is the
 * front, and the tree is walked for updates, drawing, mouse hit testing and XML saving. The mouse
 * controller methods pick the frontmost enabled child under the pointer and recurse into it before
 * handling the event on the frame itself. Only a frame without an owner holds the list of update
 * callbacks, so Update with RootFunction true is meant for roots. Skin and alpha are resolved
 * through the owner chain each time they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace SpyGUI
{
    public class UIFrame : UIRegion
    {
        /// <summary>
        /// Children in front-to-back order: index 0 is hit-tested first and drawn last.
        /// </summary>
        protected List<UIFrame> uiChildrenList;
        protected GUISkin skin;

        private bool showBox;

        private bool mouseInside;

        private UIFrame tooltipObject;

        /// <summary>
        /// Seconds the pointer must stay over this frame before its tooltip shows.
        /// passedTimeForTooltip counts toward it and is reset on enter, on leave and when Enabled
        /// changes.
        /// </summary>
        private float tooltipPopupTime = 1.5f;
        private float passedTimeForTooltip = 0f;

        private bool mouseOver;

        protected float alpha = 1f;

        /// <summary>
        /// Created only for root frames; it gathers every frame's update callbacks during one
        /// Update pass.
        /// </summary>
        private List<VoidMethod> updateMethods;

        private bool enabled = true;

        /// <summary>
        /// Pointer position when the tooltip appeared. The tooltip is repositioned only while the
        /// pointer stays exactly there.
        /// </summary>
        private float toolTipStartMouseX = 0;
        private float toolTipStartMouseY = 0;

        public delegate void MouseDownEventHandler(object sender, MouseEventArgs eventArgs);
        public delegate void MouseUpEventHandler(object sender, MouseEventArgs eventArgs);
        public delegate void ClickEventHandler(object sender, MouseEventArgs eventArgs);
        public delegate void MouseEnterEventHandler(object sender, EventArgs eventArgs);
        public delegate void MouseLeaveEventHandler(object sender, EventArgs eventArgs);
        public delegate void EnableChangedEventHandler(object sender, EventArgs eventArgs);

        public event MouseDownEventHandler MouseDown;
        public event MouseUpEventHandler MouseUp;
        public event ClickEventHandler MouseClick;
        public event MouseEnterEventHandler MouseEnter;
        public event MouseLeaveEventHandler MouseLeave;
        public event EnableChangedEventHandler EnableChanged;

        /// <summary>
        /// A frame with an owner is added at once at the front of the owner's children. A frame
        /// without an owner becomes a root and gets the update list.
        /// </summary>
        public UIFrame(UIFrame Owner, params UIPositionParameter[] positionParameters)
            : base(positionParameters)
        {
            uiChildrenList = new List<UIFrame>();

            this.Owner = Owner;
            if (Owner != null)
            {
                Owner.AddChild(this);
            }
            else
            {
                updateMethods = new List<VoidMethod>();
                updateMethods.Capacity = 5000;
            }
            

            Text = String.Empty;
            DataObject = null;
            ShowBox = false;
            PassEventsToChildren = true;
            DontBringToFrontOnClick = false;
        }

        /// <summary>
        /// Rebuilds a frame from a saved UIFrame element. The first child node goes to the base,
        /// and the alpha, text, showBox, passEventsToChildren and enabled attributes are read back.
        /// It sets no owner and creates no update list.
        /// </summary>
        public UIFrame(XmlNode node) : base(node.FirstChild)
        {
            uiChildrenList = new List<UIFrame>();
            alpha = Convert.ToSingle(node.Attributes["alpha"].Value);
            Text = node.Attributes["text"].Value;
            ShowBox = Convert.ToBoolean(node.Attributes["showBox"].Value);
            PassEventsToChildren = Convert.ToBoolean(node.Attributes["passEventsToChildren"].Value);
            Enabled = Convert.ToBoolean(node.Attributes["enabled"].Value);
        }

        /// <summary>
        /// Runs in two phases. The recursive walk collects the TooltipUpdate and ObjectUpdate of
        /// this frame, then of each enabled descendant, into the root's list. Only the root call
        /// then runs them in that order and empties the list. Because the callbacks run after the
        /// walk, a callback that adds or removes children does not change a child list while
        /// foreach is enumerating it.
        /// </summary>
        public void Update(bool RootFunction = true, List<VoidMethod> UpdateMethods = null)
        {
            List<VoidMethod> methods = null;
            if (RootFunction)
            {
                methods = updateMethods;
            }
            else
            {
                methods = UpdateMethods;
            }

            methods.Add(TooltipUpdate);
            methods.Add(ObjectUpdate);

            foreach (UIFrame obj in UIChildrenList)
            {
                if (obj.Enabled)
                {
                    obj.Update(false, methods);
                }
            }

            // if this is called from the top then call all the updating methods
            if (RootFunction)
            {
                foreach (VoidMethod func in methods)
                {
                    func.Invoke();
                }

                // Clearing lets the same preallocated list be reused on the next pass.
                methods.Clear();
            }
        }

        /// <summary>
        /// mouseOver is set only while a tooltip exists, so the first branch always has a
        /// tooltipObject. At 60 updates a second, a deltaTime of about 0.0167 passes the default
        /// 1.5 seconds after about 90 updates.
        /// </summary>
        private void TooltipUpdate()
        {
            if (mouseOver)
            {
                passedTimeForTooltip += Time.deltaTime;
                if (passedTimeForTooltip > tooltipPopupTime && !tooltipObject.Enabled)
                {
                    toolTipStartMouseX = Input.mousePosition.x;
                    toolTipStartMouseY = Input.mousePosition.y;
                    // show tooltip instead
                    UIManager.ShowToolTip(tooltipObject);
                }
            }

            if (tooltipObject != null)
            {
                // Before the delay runs out the tooltip is kept hidden. This also hides it again
                // after a leave resets the timer.
                if (passedTimeForTooltip < tooltipPopupTime)
                {
                    tooltipObject.Enabled = false;
                }
                else
                {
                    // update the tooltip position while the mouse stays where the tooltip appeared
                    if (toolTipStartMouseX == Input.mousePosition.x && toolTipStartMouseY == Input.mousePosition.y)
                    {
                        if (tooltipObject.Enabled)
                        {
                            tooltipObject.SetNonUpdatedWithChildren();
                            tooltipObject.UpdatePositionParameters();
                        }
                    }
                }
            }
        }

        public void OnGUI()
        {
            ObjectOnGUI();

            foreach (UIFrame obj in UIChildrenList)
            {
                if (obj.Enabled)
                {
                    obj.OnGUI();
                }
            }
        }

        protected virtual void ObjectUpdate()
        { }

        protected virtual void ObjectOnGUI()
        { }

        /// <summary>
        /// Inserting at 0 puts a new child in front of its siblings.
        /// </summary>
        internal virtual void AddChild(UIFrame Child)
        {
            Child.Owner = this;
            UIChildrenList.Insert(0, Child);
        }

        /// <summary>
        /// Does nothing for a frame that is not a child. Otherwise it shifts the child's relative
        /// offset by this frame's X and Y, then detaches the child and clears its owner.
        /// </summary>
        internal virtual void RemoveChild(UIFrame Child)
        {
            if (UIChildrenList.Contains(Child))
            {
                Child.RelativeX -= X;
                Child.RelativeY -= Y;

                UIChildrenList.Remove(Child);
                Child.Owner = null;
            }
        }

        /// <summary>
        /// Detaches from the current owner, then joins NewOwner at the front. With a null NewOwner
        /// the frame is left without an owner.
        /// </summary>
        public void ChangeOwner(UIFrame NewOwner)
        {
            if (Owner != null)
            {
                Owner.RemoveChild(this);
            }

            if (NewOwner != null)
            {
                NewOwner.AddChild(this);
            }
        }

        internal virtual void OnMouseDown(MouseEventArgs e)
        {
            if (MouseDown != null)
            {
                MouseDown(this, e);
            }
        }

        internal virtual void OnMouseUp(MouseEventArgs e)
        {
            if (MouseUp != null)
            {
                MouseUp(this, e);
            }
        }

        internal virtual void OnMouseClick(MouseEventArgs e)
        {
            if (MouseClick != null)
            {
                MouseClick(this, e);
            }
        }

        /// <summary>
        /// Entering or leaving restarts the tooltip timer; frames without a tooltip skip this.
        /// </summary>
        internal virtual void OnMouseEnter(EventArgs e)
        {
            if (tooltipObject != null)
            {
                mouseOver = true;
                passedTimeForTooltip = 0f;
            }

            if (MouseEnter != null)
            {
                MouseEnter(this, e);
            }
        }

        internal virtual void OnMouseLeave(EventArgs e)
        {
            if (tooltipObject != null)
            {
                mouseOver = false;
                passedTimeForTooltip = 0f;
            }

            if (MouseLeave != null)
            {
                MouseLeave(this, e);
            }
        }

        /// <summary>
        /// Returns the deepest enabled frame under the point. At each level it follows the first
        /// child in list order whose box contains the point, measured from the child's X and Y. The
        /// child that was hit moves to index 0 unless it sets DontBringToFrontOnClick. If no child
        /// contains the point, or PassEventsToChildren is false, this frame itself is returned.
        /// </summary>
        internal UIFrame MouseDownController(float MouseDownX, float MouseDownY)
        {
            bool haveInside = false;

            UIFrame newFrame = null;
            UIFrame tFrame = null;

            if (PassEventsToChildren)
            {
                foreach (UIFrame child in UIChildrenList)
                {
                    if (child.Enabled)
                    {
                        float TestX = MouseDownX - child.X;
                        float TestY = MouseDownY - child.Y;

                        if (child.CoordTestInside(TestX, TestY))
                        {
                            tFrame = child.MouseDownController(MouseDownX, MouseDownY);
                            newFrame = child;
                            haveInside = true;
                            break;
                        }
                    }
                }
            }

            if (!haveInside)
            {
                tFrame = this;
            }
            else
            {
                if (!newFrame.DontBringToFrontOnClick)
                {
                    UIChildrenList.Remove(newFrame);
                    UIChildrenList.Insert(0, newFrame);
                }
            }

            return tFrame;
        }

        /// <summary>
        /// Follows the first enabled child under the pointer down to the deepest frame, and only
        /// that frame raises MouseUp. It also raises MouseClick when it is the frame the press went
        /// to and the pointer is still inside it. For example, pressing on a button and releasing
        /// outside it gives MouseUp to the frame under the release but no click.
        /// </summary>
        internal void MouseUpController(float MouseDownX, float MouseDownY)
        {
            // if we are inside at least one child frame, then stop the process
            bool haveInside = false;

            if (PassEventsToChildren)
            {
                foreach (UIFrame child in UIChildrenList)
                {
                    if (child.Enabled && child.CoordTestInside(child.RelativeMouseX, child.RelativeMouseY))
                    {
                        child.MouseUpController(MouseDownX, MouseDownY);
                        haveInside = true;
                        break;
                    }
                }
            }

            if (!haveInside)
            {
                OnMouseUp(new MouseEventArgs(0, Input.mousePosition.x, Input.mousePosition.y));

                if (UIManager.MouseDownObject == this && CoordTestInside(RelativeMouseX, RelativeMouseY))
                {
                    OnMouseClick(new MouseEventArgs(0, Input.mousePosition.x, Input.mousePosition.y));
                }
            }
        }

        /// <summary>
        /// Marks mouseInside only on a frame that contains the pointer while none of its enabled
        /// children do, raising MouseEnter and MouseLeave on each change. After the first child in
        /// list order reports the pointer inside, later siblings are called with OwnerForceYou
        /// true. That makes them and all their descendants leave, so frames hidden behind it lose
        /// hover. The return value says whether this frame's own box contains the pointer, whatever
        /// its children report.
        /// </summary>
        internal bool MouseEnterLeaveController(bool OwnerForceYou)
        {
            bool thisInside = CoordTestInside(RelativeMouseX, RelativeMouseY);
            bool childrenInside = false;

            if (PassEventsToChildren)
            {
                foreach (UIFrame child in UIChildrenList)
                {
                    if (child.Enabled)
                    {
                        if (OwnerForceYou)
                        {
                            child.MouseEnterLeaveController(true);
                        }
                        else
                        {
                            if (!childrenInside)
                            {
                                childrenInside = child.MouseEnterLeaveController(false);
                            }
                            else
                            {
                                child.MouseEnterLeaveController(true);
                            }
                        }
                    }
                }
            }

            if (thisInside && !childrenInside && !OwnerForceYou)
            {
                if (!mouseInside)
                {
                    mouseInside = true;
                    OnMouseEnter(EventArgs.Empty);
                }
            }
            else
            {
                if (mouseInside)
                {
                    mouseInside = false;
                    OnMouseLeave(EventArgs.Empty);
                }
            }

            return thisInside;
        }

        /// <summary>
        /// The bounds are inclusive: a point exactly at Width or Height counts as inside.
        /// </summary>
        public virtual bool CoordTestInside(float RelativeCoordX, float RelativeCoordY)
        {
            return (RelativeCoordX >= 0 && RelativeCoordY >= 0 && RelativeCoordX <= Width &&
                RelativeCoordY <= Height);
        }

        /// <summary>
        /// Uses the same descent as MouseDownController but does not reorder children. IgnoreObject
        /// and its subtree are skipped, so a dragged frame can look past itself. Passing this frame
        /// as IgnoreObject gives null.
        /// </summary>
        public UIFrame GetFrontObject(float AbsoluteX, float AbsoluteY, UIFrame IgnoreObject = null)
        {
            if (IgnoreObject == this)
            {
                return null;
            }

            if (PassEventsToChildren)
            {
                foreach (UIFrame child in UIChildrenList)
                {
                    if (child.Enabled)
                    {
                        if (child == IgnoreObject)
                        {
                            continue;
                        }

                        float TestX = AbsoluteX - child.X;
                        float TestY = AbsoluteY - child.Y;

                        if (child.CoordTestInside(TestX, TestY))
                        {
                            return child.GetFrontObject(AbsoluteX, AbsoluteY, IgnoreObject);
                        }
                    }
                }
            }

            return this;
        }

        /// <summary>
        /// Draws this frame with its skin and inherited alpha. It mirrors around the frame's center
        /// for each negative width or height scale, then restores the matrix so children apply
        /// their own mirroring. Children are drawn from the end of the list back to index 0, so the
        /// front child is drawn last and appears on top.
        /// </summary>
        internal void RenderController()
        {
            GUI.skin = Skin;

            Color previousColor = Color.white;
            previousColor.a = Alpha;
            GUI.color = previousColor;
            Matrix4x4 prevMatrix = GUI.matrix;
            GUIUtility.ScaleAroundPivot(new Vector2(Mathf.Sign(WidthScale), Mathf.Sign(HeightScale)),
                new Vector2(AbsoluteCenterX, AbsoluteCenterY));

            Render();
            GUI.matrix = prevMatrix;

            for (int i = UIChildrenList.Count - 1; i >= 0; --i)
            {
                if (UIChildrenList[i].Enabled)
                {
                    UIChildrenList[i].RenderController();
                }
            }
        }

        protected virtual void Render()
        {
            if (ShowBox)
            {
                GUI.Box(new Rect(X, Y, Width, Height), String.Empty);
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            // A root has no owner to leave.
            if (Owner != null)
                Owner.RemoveChild(this);
        }

        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// ShowAllBoxes on the manager turns boxes on everywhere. The getter, and so saving,
        /// reports the combined value.
        /// </summary>
        public bool ShowBox
        {
            get
            {
                return UIManager.ShowAllBoxes || showBox;
            }
            set
            {
                showBox = value;
            }
        }

        /// <summary>
        /// A frame without its own skin takes its owner's on every read, so some ancestor must have
        /// a skin set.
        /// </summary>
        public GUISkin Skin
        {
            get
            {
                return skin == null ? Owner.Skin : skin;
            }
            set
            {
                skin = value;
            }
        }

        public virtual List<UIFrame> UIChildrenList
        {
            get
            {
                return uiChildrenList;
            }
        }

        public bool PassEventsToChildren
        {
            get;
            set;
        }

        public object DataObject
        {
            get;
            set;
        }

        /// <summary>
        /// Only a real change resets the tooltip timer and raises EnableChanged; setting the same
        /// value does nothing.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                if (enabled != value)
                {
                    passedTimeForTooltip = 0f;
                    enabled = value;
                    if (EnableChanged != null)
                    {
                        EnableChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public UIFrame TooltipObject
        {
            get
            {
                return tooltipObject;
            }
            // Null is ignored, and a newly set tooltip starts hidden.
            set
            {
                if (value != null)
                {
                    tooltipObject = value;
                    tooltipObject.Enabled = false;
                }
            }
        }

        public bool DontBringToFrontOnClick
        {
            get;
            set;
        }

        /// <summary>
        /// Opacity multiplies down the owner chain: an own alpha of 0.8 under an owner at 0.5 gives
        /// 0.4. The setter stores only the frame's own factor.
        /// </summary>
        public float Alpha
        {
            get
            {
                if (Owner != null)
                {
                    return alpha * Owner.Alpha;
                }
                else
                {
                    return alpha;
                }
            }
            set
            {
                alpha = value;
            }
        }

        public float TooltipPopupTime
        {
            get
            {
                return tooltipPopupTime;
            }
            set
            {
                tooltipPopupTime = value;
            }
        }

        public void BringToFront()
        {
            UIManager.BringToFront(this);
        }

        /// <summary>
        /// Saves in one of two modes. Without position parameters it writes a nested tree: a
        /// UIFrame element holding the base output and this frame's attributes, plus a
        /// UIChildrenList of Child elements. Each Child is tagged with the child's type name and
        /// filled in by that child. With position parameters it creates no elements, and the base
        /// and every descendant write straight into node. A frame with no children writes no
        /// UIChildrenList.
        /// </summary>
        public override void SaveToXml(XmlElement node, XmlDocument document, bool savePositionParameters)
        {
            XmlElement self = null;

            if (!savePositionParameters)
            {
                self = document.CreateElement("UIFrame");
                node.AppendChild(self);
            }

            base.SaveToXml(savePositionParameters ? node : self, document, savePositionParameters);

            if (!savePositionParameters)
            {
                UIManager.SetAttribute("alpha", alpha.ToString(), self, document);
                UIManager.SetAttribute("text", Text.ToString(), self, document);
                UIManager.SetAttribute("showBox", ShowBox.ToString(), self, document);
                UIManager.SetAttribute("passEventsToChildren", PassEventsToChildren.ToString(), self, document);
                UIManager.SetAttribute("enabled", Enabled.ToString(), self, document);
            }

            if (uiChildrenList.Count == 0)
            {
                return;
            }

            // create the children node
            XmlNode childrenNode = null;
            if (!savePositionParameters)
            {
                childrenNode = self.AppendChild(document.CreateElement("UIChildrenList"));
            }

            // save the children
            foreach (UIFrame child in uiChildrenList)
            {
                // create child node handler
                if (!savePositionParameters)
                {
                    XmlElement tempChild = document.CreateElement("Child");
                    childrenNode.AppendChild(tempChild);
                    UIManager.SetAttribute("type", child.GetType().ToString(), tempChild, document);
                    child.SaveToXml(tempChild, document, savePositionParameters);
                }
                else
                {
                    child.SaveToXml(node, document, savePositionParameters);
                }
            }
        }

        public override void LoadFromXml(XmlElement node, XmlDocument document)
        {
            base.LoadFromXml(node, document);
        }
    }
}
