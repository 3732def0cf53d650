using System;
using System.Xml;

namespace SpyGUI
{
    /// <summary>
    /// One placement rule of a region. The rules that run before the calculations set edges, sizes
    /// and their control flags; the centring rules run after them, when the width and height are
    /// known. Every value and offset is scaled by the owner's GetScaleResult.
    /// </summary>
    public class UIPositionParameter
    {
        #region Public Enums
        public enum PositionParameterExecuteType
        {
            BeforeCalculations,
            AfterCalculations,
        }
        #endregion

        #region Private Enums
        private enum PositionParameterKind
        {
            SetWidth,
            SetHeight,
            AnchorToSide,
            AnchorToCenter,
            FitTo,
        }
        #endregion

        #region Constructors
        private UIPositionParameter(PositionParameterKind Kind, UIRegion AnchorTo, float Value, ScaleType Scale)
        {
            kind = Kind;
            anchorTo = AnchorTo;
            value = Value;
            scale = Scale;
            executeType = PositionParameterExecuteType.BeforeCalculations;
        }
        #endregion

        #region Public Fields
        /// <summary>
        /// Set by the region the parameter is given to.
        /// </summary>
        public UIRegion owner;
        public UIRegion anchorTo;
        public PositionParameterExecuteType executeType;

        /// <summary>
        /// The width or height of a size rule, the offset of an anchor rule; FitTo does not use it.
        /// </summary>
        public float value;
        #endregion

        #region Private Fields
        private PositionParameterKind kind;
        private ScaleType scale;
        private AnchorSide side;
        private AnchorToSideType sideType;
        private AnchorToCenterType centerType;
        #endregion

        #region Public Properties
        /// <summary>
        /// The rules that run before the calculations come first in a region's list.
        /// </summary>
        public int PositionOrder
        {
            get
            {
                return (int)executeType;
            }
        }
        #endregion

        #region Factories
        public static UIPositionParameter SetWidth(float Width, ScaleType Scale)
        {
            return new UIPositionParameter(PositionParameterKind.SetWidth, null, Width, Scale);
        }

        public static UIPositionParameter SetHeight(float Height, ScaleType Scale)
        {
            return new UIPositionParameter(PositionParameterKind.SetHeight, null, Height, Scale);
        }

        /// <summary>
        /// Inner puts this region's same edge Offset inside the anchor's edge; Outer puts the
        /// opposite edge Offset outside it, so the region sits next to the anchor.
        /// </summary>
        public static UIPositionParameter AnchorToSideParameter(UIRegion Anchor, AnchorSide Side, AnchorToSideType SideType, float Offset, ScaleType Scale = ScaleType.None)
        {
            UIPositionParameter parameter = new UIPositionParameter(PositionParameterKind.AnchorToSide, Anchor, Offset, Scale);
            parameter.side = Side;
            parameter.sideType = SideType;
            return parameter;
        }

        /// <summary>
        /// Centres the region on the anchor's centre, moved by Offset, once its size is known.
        /// </summary>
        public static UIPositionParameter AnchorToCenterParameter(UIRegion Anchor, AnchorToCenterType CenterType, float Offset, ScaleType Scale = ScaleType.None)
        {
            UIPositionParameter parameter = new UIPositionParameter(PositionParameterKind.AnchorToCenter, Anchor, Offset, Scale);
            parameter.centerType = CenterType;
            parameter.executeType = PositionParameterExecuteType.AfterCalculations;
            return parameter;
        }

        /// <summary>
        /// Takes the anchor's X, Y, Width and Height.
        /// </summary>
        public static UIPositionParameter FitTo(UIRegion Anchor)
        {
            return new UIPositionParameter(PositionParameterKind.FitTo, Anchor, 0, ScaleType.None);
        }
        #endregion

        #region Public Methods
        public void DoWork(UIRegion region, ref PositionUpdateState state)
        {
            float scaledValue = owner.GetScaleResult(value, state.horizontalScaleValue, state.verticalScaleValue, scale);

            switch (kind)
            {
                case PositionParameterKind.SetWidth:
                    state.width = scaledValue;
                    state.widthControl = true;
                    break;
                case PositionParameterKind.SetHeight:
                    state.height = scaledValue;
                    state.heightControl = true;
                    break;
                case PositionParameterKind.AnchorToSide:
                    AnchorToSide(scaledValue, ref state);
                    break;
                case PositionParameterKind.AnchorToCenter:
                    // x2 and y2 follow x1 and y1, so the edges stay consistent with the size.
                    if (centerType == AnchorToCenterType.Horizontal)
                    {
                        state.x1 = anchorTo.AbsoluteCenterX - state.width / 2 + scaledValue;
                        state.x2 = state.x1 + state.width;
                    }
                    else
                    {
                        state.y1 = anchorTo.AbsoluteCenterY - state.height / 2 + scaledValue;
                        state.y2 = state.y1 + state.height;
                    }
                    break;
                case PositionParameterKind.FitTo:
                    state.x1 = anchorTo.X;
                    state.y1 = anchorTo.Y;
                    state.width = anchorTo.Width;
                    state.height = anchorTo.Height;
                    state.leftControl = true;
                    state.topControl = true;
                    state.widthControl = true;
                    state.heightControl = true;
                    break;
            }
        }
        #endregion

        #region Private Methods
        private void AnchorToSide(float offset, ref PositionUpdateState state)
        {
            bool inner = sideType == AnchorToSideType.Inner;

            switch (side)
            {
                case AnchorSide.Left:
                    if (inner)
                    {
                        state.x1 = anchorTo.X + offset;
                        state.leftControl = true;
                    }
                    else
                    {
                        state.x2 = anchorTo.X - offset;
                        state.rightControl = true;
                    }
                    break;
                case AnchorSide.Right:
                    if (inner)
                    {
                        state.x2 = anchorTo.X + anchorTo.Width - offset;
                        state.rightControl = true;
                    }
                    else
                    {
                        state.x1 = anchorTo.X + anchorTo.Width + offset;
                        state.leftControl = true;
                    }
                    break;
                case AnchorSide.Top:
                    if (inner)
                    {
                        state.y1 = anchorTo.Y + offset;
                        state.topControl = true;
                    }
                    else
                    {
                        state.y2 = anchorTo.Y - offset;
                        state.bottomControl = true;
                    }
                    break;
                case AnchorSide.Bottom:
                    if (inner)
                    {
                        state.y2 = anchorTo.Y + anchorTo.Height - offset;
                        state.bottomControl = true;
                    }
                    else
                    {
                        state.y1 = anchorTo.Y + anchorTo.Height + offset;
                        state.topControl = true;
                    }
                    break;
            }
        }
        #endregion

        #region Save-Load
        /// <summary>
        /// Writes every setting as an attribute of node; an empty anchorTo means no anchor.
        /// Numbers use the current culture, like the rest of the save.
        /// </summary>
        public void SaveToXml(XmlElement node, XmlDocument document)
        {
            UIManager.SetAttribute("kind", kind.ToString(), node, document);
            UIManager.SetAttribute("owner", owner.UniqueID.ToString(), node, document);
            UIManager.SetAttribute("anchorTo", anchorTo == null ? string.Empty : anchorTo.UniqueID.ToString(), node, document);
            UIManager.SetAttribute("executeType", executeType.ToString(), node, document);
            UIManager.SetAttribute("value", value.ToString(), node, document);
            UIManager.SetAttribute("scale", scale.ToString(), node, document);
            UIManager.SetAttribute("side", side.ToString(), node, document);
            UIManager.SetAttribute("sideType", sideType.ToString(), node, document);
            UIManager.SetAttribute("centerType", centerType.ToString(), node, document);
        }

        /// <summary>
        /// Makes the parameter SaveToXml wrote. The owner and the anchor are looked up in
        /// ObjectList by their saved IDs; the owner is only recorded, not given the parameter.
        /// </summary>
        internal static UIPositionParameter LoadFromXml(XmlNode node)
        {
            string anchorValue = node.Attributes["anchorTo"].Value;
            UIRegion anchor = anchorValue == string.Empty ? null : (UIRegion)UIManager.Instance.ObjectList[Convert.ToInt32(anchorValue)];

            UIPositionParameter parameter = new UIPositionParameter(
                (PositionParameterKind)Enum.Parse(typeof(PositionParameterKind), node.Attributes["kind"].Value),
                anchor,
                Convert.ToSingle(node.Attributes["value"].Value),
                (ScaleType)Enum.Parse(typeof(ScaleType), node.Attributes["scale"].Value));

            parameter.owner = (UIRegion)UIManager.Instance.ObjectList[Convert.ToInt32(node.Attributes["owner"].Value)];
            parameter.executeType = (PositionParameterExecuteType)Enum.Parse(typeof(PositionParameterExecuteType), node.Attributes["executeType"].Value);
            parameter.side = (AnchorSide)Enum.Parse(typeof(AnchorSide), node.Attributes["side"].Value);
            parameter.sideType = (AnchorToSideType)Enum.Parse(typeof(AnchorToSideType), node.Attributes["sideType"].Value);
            parameter.centerType = (AnchorToCenterType)Enum.Parse(typeof(AnchorToCenterType), node.Attributes["centerType"].Value);
            return parameter;
        }
        #endregion
    }
}
