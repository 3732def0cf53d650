/*
 * A text label that draws its Text in a chosen color and alignment. It scales the skin's Label
 * style so the text appears at FontSize under the GUI scale, and it can measure the width and
 * height its text needs.
 */
using System;
using UnityEngine;

namespace SpyGUI
{
    public class UILabel : UIFrame
    {
        private Color color;
        private TextAnchor alignment;

        public UILabel(UIFrame Owner, params UIPositionParameter[] positionParameters)
            : base(Owner, positionParameters)
        {
            Text = String.Empty;
            color = Color.black;
            // Reads the skin through the owner chain, so an ancestor must already have a skin set.
            alignment = Skin.GetStyle("Label").alignment;
            FontSize = 32;
        }

        public UILabel(params UIPositionParameter[] positionParameters) : this(UIManager.RootObject, positionParameters)
        { }

        override protected void Render()
        {
            base.Render();

            Color previousColor = GUI.contentColor;
            GUI.contentColor = color;
            GUIStyle staticStyle = Skin.GetStyle("Label");
            TextAnchor prevAlignment = staticStyle.alignment;
            staticStyle.alignment = alignment;
            // Draws at the style's own font size and scales the matrix instead. For example,
            // FontSize 32 over a style size of 16, with VerticalScaleValue 0.5 and scales of 1,
            // gives a scale of 1. The rect is divided by that scale around its top-left corner so
            // that, once scaled, it covers Width by Height.
            float scaleFactor = ((float)FontSize) / staticStyle.fontSize;
            float actualScaleX = scaleFactor * UIManager.VerticalScaleValue * WidthScale;
            float actualScaleY = scaleFactor * UIManager.VerticalScaleValue * HeightScale;
            Matrix4x4 prevMatrix = GUI.matrix;
            GUIUtility.ScaleAroundPivot(new Vector2(actualScaleX, actualScaleY), new Vector2(AbsoluteX, AbsoluteY));

            Rect targetRect = new Rect(AbsoluteX, AbsoluteY, Width / actualScaleX, Height / actualScaleY);
            GUI.Label(targetRect, Text, staticStyle);

            // Alignment, content color and matrix are restored because the style and the GUI state
            // are shared.
            staticStyle.alignment = prevAlignment;

            GUI.contentColor = previousColor;
            GUI.matrix = prevMatrix;
        }

        public float GetMaxWidth()
        {
            float min = 0f;
            float max = 0f;
            // Measures with the skin's label style at its own size, without FontSize or the GUI
            // scale.
            Skin.label.CalcMinMaxWidth(new GUIContent(Text), out min, out max);
            return max;
        }

        public float CalculateHeight(float width)
        {
            GUIStyle staticStyle = Skin.GetStyle("Label");
            TextAnchor prevAlignment = staticStyle.alignment;
            float scaleFactor = ((float)FontSize) / staticStyle.fontSize;
            float actualScaleX = scaleFactor * UIManager.VerticalScaleValue * WidthScale;
            float actualScaleY = scaleFactor * UIManager.VerticalScaleValue * HeightScale;
            staticStyle.alignment = alignment;
            // The width is turned into unscaled units before measuring, and the height is turned
            // back into scaled units.
            float height = actualScaleY * Skin.label.CalcHeight(new GUIContent(Text), width / actualScaleX);
            staticStyle.alignment = prevAlignment;
            return height;
        }

        public int FontSize
        {
            get;
            set;
        }

        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        public TextAnchor Alignment
        {
            get
            {
                return alignment;
            }
            set
            {
                alignment = value;
            }
        }
    }
}
