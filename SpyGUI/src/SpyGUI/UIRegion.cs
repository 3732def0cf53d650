/*
 * Computes screen rectangles for regions from ordered position parameters, and regions that anchor
 * to other regions form a dependency graph. Each region keeps the regions it anchors to and the
 * regions anchored to it. An update first brings its anchors up to date, runs its
 * BeforeCalculations parameters into a PositionUpdateState, derives any missing x1, y1, width or
 * height, runs its AfterCalculations parameters, stores the result and then updates its
 * dependents. Changing parameters or scales clears the Updated flag, and the position getters
 * recompute lazily while it is clear. Saving writes the region's fields and its parameters in two
 * separate passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml;

namespace SpyGUI
{
    /// <summary>
    /// Scratch values passed by ref to each parameter's DoWork during one update, so every
    /// parameter writes into the same copy. The control flags tell UpdatePositionParameters which
    /// of x1, x2 and width, and their vertical peers, it must derive.
    /// </summary>
    public struct PositionUpdateState
    {
        public float horizontalScaleValue;
        public float verticalScaleValue;
        public float x1;
        public float y1;
        public float x2;
        public float y2;
        public float width;
        public float height;
        public bool leftControl;
        public bool rightControl;
        public bool topControl;
        public bool bottomControl;
        public bool widthControl;
        public bool heightControl;

        /// <summary>
        /// Copies the current UIManager scale values, so UIManager.Instance must be set, and zeroes
        /// every coordinate and flag.
        /// </summary>
        public void Reset()
        {
            horizontalScaleValue = UIManager.HorizontalScaleValue;
            verticalScaleValue = UIManager.VerticalScaleValue;

            x1  = 0;
             y1  = 0;
             x2  = 0;
            y2 = 0;
             width  = 0;
             height  = 0;
             leftControl  = false;
             rightControl  = false;
             topControl  = false;
             bottomControl = false;
             widthControl  = false;
             heightControl  = false;
        }
    }


    public class UIRegion : UIObject
    {
        #region Constructors

        /// <summary>
        /// The base constructor gives the region a new ID and registers it with UIManager before
        /// the parameters are attached.
        /// </summary>
        public UIRegion(params UIPositionParameter[] PositionParameters)
            : base()
        {
            // OrderBy is stable, so parameters with equal PositionOrder keep the order they were
            // passed in.
            positionParameters = PositionParameters.OrderBy(x => x.PositionOrder).ToList();

            CurrentlyUpdating = false;

            Updated = false;

            dependedPositionInfos = new List<UIRegion>();
            childPositionInfos = new List<UIRegion>();

            foreach (var positionParameter in positionParameters)
            {
                positionParameter.owner = this;

                // Each anchor is linked once: a second parameter anchored to the same region
                // neither adds that region again nor registers this region twice as its child.
                if (positionParameter.anchorTo != null && !dependedPositionInfos.Contains(positionParameter.anchorTo))
                {
                    dependedPositionInfos.Add(positionParameter.anchorTo);
                    positionParameter.anchorTo.AddChildPositionInfo(this);
                }
            }

            // These two lists set the run order for the two passes in UpdatePositionParameters.
            firstPositionParameters = positionParameters.Where(x => x.executeType == UIPositionParameter.PositionParameterExecuteType.BeforeCalculations).ToList();

            secondPositionParameters = positionParameters.Where(x => x.executeType == UIPositionParameter.PositionParameterExecuteType.AfterCalculations).ToList();

        }

        /// <summary>
        /// Loads the scales and relative offsets from the UIRegion element, whose first child is
        /// the UIObject element. The region starts with no parameters or links, which
        /// AddPositionParameter supplies later, and it is not added to ObjectList here.
        /// </summary>
        public UIRegion(XmlNode node)
            : base(node.FirstChild)
        {
            widthScale = Convert.ToSingle(node.Attributes["widthScale"].Value);
            heightScale = Convert.ToSingle(node.Attributes["heightScale"].Value);
            relativeX = Convert.ToSingle(node.Attributes["relativeX"].Value);
            relativeY = Convert.ToSingle(node.Attributes["relativeY"].Value);
            positionParameters = new List<UIPositionParameter>();
            dependedPositionInfos = new List<UIRegion>();
            childPositionInfos = new List<UIRegion>();
            firstPositionParameters = new List<UIPositionParameter>();
            secondPositionParameters = new List<UIPositionParameter>();
        }
        #endregion

        #region Private Static Fields

        #endregion

        #region Private Fields

        /// <summary>
        /// Holds every parameter, sorted by PositionOrder; the two pass lists are filtered from it
        /// and must be rebuilt whenever it changes.
        /// </summary>
        protected List<UIPositionParameter> positionParameters;

        /// <summary>
        /// The regions this one anchors to, each listed once; they are brought up to date before
        /// this one.
        /// </summary>
        private List<UIRegion> dependedPositionInfos;
        /// <summary>
        /// The regions anchored to this one; they are invalidated and recomputed after this one.
        /// </summary>
        private List<UIRegion> childPositionInfos;

        private List<UIPositionParameter> firstPositionParameters;
        private List<UIPositionParameter> secondPositionParameters;

        /// <summary>
        /// Set while UpdatePositionParameters runs on this region, so a call that reaches it again
        /// returns at once and leaves the region's earlier values in place.
        /// </summary>
        private bool updateStarted = false;

        #endregion

        #region Public Methods

        public void AddPositionParameter(UIPositionParameter PositionParameter)
        {
            positionParameters.Add(PositionParameter);

            PositionParameter.owner = this;

            if (PositionParameter.anchorTo != null && !dependedPositionInfos.Contains(PositionParameter.anchorTo))
            {
                dependedPositionInfos.Add(PositionParameter.anchorTo);
                PositionParameter.anchorTo.AddChildPositionInfo(this);
            }

            // Re-sorted and re-split on every add, so a parameter takes its place by PositionOrder
            // however late it arrives.
            positionParameters = positionParameters.OrderBy(x => x.PositionOrder).ToList();

            firstPositionParameters = positionParameters.Where(x => x.executeType == UIPositionParameter.PositionParameterExecuteType.BeforeCalculations).ToList();

            secondPositionParameters = positionParameters.Where(x => x.executeType == UIPositionParameter.PositionParameterExecuteType.AfterCalculations).ToList();

            // Dependents are invalidated first, so the recompute below also refreshes every region
            // anchored here.
            this.SetNonUpdatedWithChildren();

            UpdatePositionParameters();
        }


        /// <summary>
        /// True while this region runs its own parameters.
        /// </summary>
        internal bool CurrentlyUpdating { get; set; }
        internal bool Updated { get; set; }

        public void RemovePositionParameter(UIPositionParameter positionParameter)
        {
            // Removing an item keeps the rest in order, so no re-sort is needed.
            positionParameters.Remove(positionParameter);

            // The anchor stays linked while another parameter still uses it.
            if (positionParameter.anchorTo != null && !positionParameters.Any(x => x.anchorTo == positionParameter.anchorTo))
            {
                dependedPositionInfos.Remove(positionParameter.anchorTo);
                positionParameter.anchorTo.RemoveChildRegion(this);
            }

            firstPositionParameters = positionParameters.Where(x => x.executeType == UIPositionParameter.PositionParameterExecuteType.BeforeCalculations).ToList();

            secondPositionParameters = positionParameters.Where(x => x.executeType == UIPositionParameter.PositionParameterExecuteType.AfterCalculations).ToList();

            this.SetNonUpdatedWithChildren();

            UpdatePositionParameters();
        }


        public void UpdatePositionParameters()
        {
            // A region that is already up to date returns at once; callers force a recompute by
            // clearing Updated through SetNonUpdatedWithChildren.
            if (Updated)
                return;

            if (updateStarted)
                return;
            updateStarted = true;

            if (CurrentlyUpdating)
            {
                throw new UICircularPositionReferenceException();
            }

            // Anchors are brought up to date before this region's parameters run.
            foreach (var dependedRegion in dependedPositionInfos)
            {
                if (!dependedRegion.Updated)
                    dependedRegion.UpdatePositionParameters();
            }

            if (!Updated)
                UpdatePositionParameters();

            CurrentlyUpdating = true;

            PositionUpdateState state = new PositionUpdateState();
            state.Reset();

            // First pass: BeforeCalculations parameters fill the state in PositionOrder.
            foreach (var parameter in firstPositionParameters)
            {
                parameter.DoWork(this, ref state);
            }

            // With both edges set, width = x2 - x1, so x1 10 and x2 110 give width 100. With only
            // the left edge set, x1 and width stay as the parameters left them.
            if (state.leftControl && state.rightControl)
            {
                state.width = state.x2 - state.x1;
            }
            else if (state.leftControl)
            {

            }
            else if (state.rightControl)
            {
                // With only the right edge set, x2 200 and width 50 give x1 150. With neither edge
                // set, x1 keeps whatever the parameters wrote, which is 0 after Reset.
                state.x1 = state.x2 - state.width;
            }

            // The vertical axis follows the same rules using y1, y2 and height.
            if (state.topControl && state.bottomControl)
            {
                state.height = state.y2 - state.y1;
            }
            else if (state.topControl)
            {

            }
            else if (state.bottomControl)
            {
                state.y1 = state.y2 - state.height;
            }

            // Second pass: AfterCalculations parameters receive the derived values and may change
            // them.
            foreach (var parameter in secondPositionParameters)
            {
                parameter.DoWork(this, ref state);
            }

            // Only x1, y1, width and height are kept; x2 and y2 are dropped.
            absoluteWidth = state.width;
            absoluteHeight = state.height;
            absoluteX = state.x1;
            absoluteY = state.y1;

            // The flags are cleared and Updated is set before the dependents run, so their own
            // updates find this region current.
            CurrentlyUpdating = false;

            updateStarted = false;

            Updated = true;

            // A dependent already marked Updated returns without recomputing.
            foreach (var childRegion in childPositionInfos)
            {
                childRegion.UpdatePositionParameters();
            }
        }

        public void SetNonUpdatedWithChildren()
        {
            SetNonUpdatedWithChildren(this);
        }

        private bool nonUpdateStarted = false;

        /// <summary>
        /// Clears Updated on the region and then, depth first, on every region anchored to it.
        /// nonUpdateStarted stops the walk from revisiting a region still on the current path, so
        /// anchor cycles end; it is reset afterwards so later calls walk again.
        /// </summary>
        private static void SetNonUpdatedWithChildren(UIRegion PositionInfo)
        {
            if (PositionInfo.nonUpdateStarted)
                return;

            PositionInfo.Updated = false;

            PositionInfo.nonUpdateStarted = true;

            foreach (var childPositionInfo in PositionInfo.childPositionInfos)
            {
                SetNonUpdatedWithChildren(childPositionInfo);
            }

            PositionInfo.nonUpdateStarted = false;
        }

        /// <summary>
        /// Removes this region from the dependents of every region it anchors to.
        /// </summary>
        public virtual void Destroy()
        {
            foreach (var dependedRegion in dependedPositionInfos)
                dependedRegion.RemoveChildRegion(this);
        }
        #endregion

        #region Internal Methods

        internal void RemoveChildRegion(UIRegion dependedRegion)
        {
            childPositionInfos.Remove(dependedRegion);
        }

        internal void AddChildPositionInfo(UIRegion PositionInfo)
        {
            // There is no duplicate check here; callers add a link only after checking
            // dependedPositionInfos.
            childPositionInfos.Add(PositionInfo);
        }

        #endregion

        #region Utility Methods


        /// <summary>
        /// Horizontal scaling is Value * HorizontalScale * |WidthScale|, so 100, 1.5 and a
        /// WidthScale of -2 give 300. Vertical scaling uses HeightScale the same way, and any other
        /// ScaleType returns Value unchanged.
        /// </summary>
        internal float GetScaleResult(float Value, float HorizontalScale, float VerticalScale, ScaleType TypeOfScale)
        {

            float result = Value;
            if (TypeOfScale == ScaleType.HorizontalScale)
            {
                result = result * HorizontalScale * Mathf.Abs(WidthScale);
            }
            else if (TypeOfScale == ScaleType.VerticalScale)
            {
                result = result * VerticalScale * Mathf.Abs(HeightScale);
            }

            return result;
        }

        #endregion

        #region Private Fields
        /// <summary>
        /// The region's own scale factors; the WidthScale and HeightScale properties multiply in
        /// every owner's factor.
        /// </summary>
        private float widthScale = 1;
        private float heightScale = 1;

        /// <summary>
        /// Results of the last UpdatePositionParameters run.
        /// </summary>
        private float absoluteWidth;
        private float absoluteHeight;
        private float absoluteX;
        private float absoluteY;

        /// <summary>
        /// Offsets that X and Y add on top of the computed position; updates leave them untouched.
        /// </summary>
        private float relativeX;
        private float relativeY;

        #endregion

        #region Public Properties

        public float AbsoluteX
        {
            get
            {
                // Reading any position while Updated is false invalidates the dependents and
                // recomputes first.
                if (!Updated)
                {
                    this.SetNonUpdatedWithChildren();
                    UpdatePositionParameters();
                }
                return absoluteX;
            }
        }

        public float AbsoluteY
        {
            get
            {
                if (!Updated)
                {
                    this.SetNonUpdatedWithChildren();
                    UpdatePositionParameters();
                }
                return absoluteY;
            }
        }


        public float X
        {
            get
            {
                if (!Updated)
                {
                    this.SetNonUpdatedWithChildren();
                    UpdatePositionParameters();
                }
                // With absoluteX 100 and relativeX 30, X is 130.
                return absoluteX + relativeX;
            }
            set
            {
                // Uses the stored absoluteX without recomputing and leaves Updated as it is;
                // setting X to 130 while absoluteX is 100 makes relativeX 30.
                relativeX = value - absoluteX;
            }
        }

        public float Y
        {
            get
            {
                if (!Updated)
                {
                    this.SetNonUpdatedWithChildren();
                    UpdatePositionParameters();
                }
                return absoluteY + relativeY;
            }
            set
            {
                relativeY = value - absoluteY;
            }
        }

        public float Width
        {
            get
            {
                if (!Updated)
                {
                    this.SetNonUpdatedWithChildren();
                    UpdatePositionParameters();
                }
                return absoluteWidth;
            }
            set
            {
                // The value lasts only until the next recompute, which replaces it with what the
                // position parameters give.
                absoluteWidth = value;
                Updated = false;
            }
        }

        public float Height
        {
            get
            {
                if (!Updated)
                {
                    this.SetNonUpdatedWithChildren();
                    UpdatePositionParameters();
                }
                return absoluteHeight;
            }
            set
            {
                absoluteHeight = value;
                Updated = false;
            }
        }

        public float RelativeX
        {
            get
            {
                if (!Updated)
                {
                    this.SetNonUpdatedWithChildren();
                    UpdatePositionParameters();
                }
                return relativeX;
            }
            set
            {
                relativeX = value;
                // Only this region is marked stale; its dependents keep their Updated flag.
                Updated = false;
            }
        }

        public float RelativeY
        {
            get
            {
                if (!Updated)
                {
                    this.SetNonUpdatedWithChildren();
                    UpdatePositionParameters();
                }
                return relativeY;
            }
            set
            {
                relativeY = value;
                Updated = false;
            }
        }

        public float WidthScale
        {
            get
            {
                if (Owner != null)
                {
                    // Multiplied up the owner chain: a factor of 2 under an owner of 0.5 under a
                    // root of 1 gives 1.
                    return widthScale * Owner.WidthScale;
                }
                return widthScale;
            }
            set
            {
                widthScale = value;
                Updated = false;
            }
        }

        public float HeightScale
        {
            get
            {
                if (Owner != null)
                {
                    return heightScale * Owner.HeightScale;
                }
                return heightScale;
            }
            set
            {
                heightScale = value;
                Updated = false;
            }
        }

        /// <summary>
        /// Uses X, so the relative offset is included.
        /// </summary>
        public float AbsoluteCenterX { get { return X + Width / 2; } }

        public float AbsoluteCenterY { get { return Y + Height / 2; } }

        public float RelativeMouseX { get { return Input.mousePosition.x - X; } }

        /// <summary>
        /// Unity's mouse y counts up from the bottom, so it is flipped: on a 600 pixel high screen,
        /// with mouse y 100 and Y 450, the result is 50.
        /// </summary>
        public float RelativeMouseY { get { return Screen.height - Input.mousePosition.y - Y; } }
      #endregion

        #region Save-Load
        /// <summary>
        /// Called twice per save. With savePositionParameters false, it writes a UIRegion element
        /// holding the UIObject element plus the scale and offset attributes. With true, it writes
        /// only one PositionParameter element per parameter, placed directly under node.
        /// </summary>
        public override void SaveToXml(XmlElement node, XmlDocument document, bool savePositionParameters)
        {
            XmlElement thisObject = null;
            if (!savePositionParameters)
            {
                thisObject = document.CreateElement("UIRegion");
                node.AppendChild(thisObject);
            }

            // In the parameter pass, the base receives node and returns without writing anything.
            base.SaveToXml(savePositionParameters ? node : thisObject, document, savePositionParameters);
            if (!savePositionParameters)
            {


                // These four attributes are the ones the XmlNode constructor reads back.
                UIManager.SetAttribute("widthScale", widthScale.ToString(), thisObject, document);
                UIManager.SetAttribute("heightScale", heightScale.ToString(), thisObject, document);

                UIManager.SetAttribute("relativeX", relativeX.ToString(), thisObject, document);
                UIManager.SetAttribute("relativeY", relativeY.ToString(), thisObject, document);
            }
            else
            {

                foreach (var parameter in positionParameters)
                {
                    XmlElement positionParameterRoot = document.CreateElement("PositionParameter");
                    node.AppendChild(positionParameterRoot);
                    parameter.SaveToXml(positionParameterRoot, document);

                }
            }
        }

        public override void LoadFromXml(XmlElement node, XmlDocument document)
        {
            base.LoadFromXml(node, document);
        }


        #endregion 
    }

    /// <summary>
    /// Thrown by UpdatePositionParameters when CurrentlyUpdating is already set as an update passes
    /// its re-entry guard.
    /// </summary>
    internal class UICircularPositionReferenceException : Exception
    {
        public UICircularPositionReferenceException()
        {

        }
    }
}
