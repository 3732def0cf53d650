/*
 * A single-line text field frame. Each render it draws Unity's text field, lets an optional
 * validator reject an edit, cuts the text to a character limit and raises TextChanged when the
 * stored text changes.
 */
using System;
using UnityEngine;

namespace SpyGUI
{
    internal class UIEditBox : UIFrame
    {
        public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

        private int maxChars;

        private TextControlDelegate controller;

        public UIEditBox(UIFrame Owner, params UIPositionParameter[] positionParameters)
            : base(Owner, positionParameters)
        {
            Text = String.Empty;
            maxChars = 12;
            FontSize = 64;
        }

        public UIEditBox(params UIPositionParameter[] positionParameters) : this(UIManager.RootObject, positionParameters)
        { }

        public event TextChangedEventHandler TextChanged;


        public void AttachOnChangeController(TextControlDelegate attachedController)
        {
            controller = attachedController;
        }

        override protected void Render()
        {
            base.Render();

            // The skin's textField style is shared, so its font size is scaled for this draw only
            // and put back at the end. For example, FontSize 64 at a vertical scale of 0.5 and
            // HeightScale 1 draws at 32.
            GUIStyle staticStyle = Skin.textField;
            int prevFontSize = staticStyle.fontSize;
            staticStyle.fontSize = (int)(UIManager.VerticalScaleValue * FontSize * HeightScale);
            staticStyle.alignment = TextAnchor.MiddleLeft;
            
            // Naming the control with UniqueID is what lets Focus find this field.
            GUI.SetNextControlName(UniqueID.ToString());

            string text = GUI.TextField(new Rect(AbsoluteX, AbsoluteY, Width, Height), Text, staticStyle);
            // The validator sees only text that differs from Text; if it returns false, the
            // previous Text is kept.
            if (text != Text && controller != null)
            {
                bool isTextCorrect = controller.Invoke(text);   
                if (!isTextCorrect)
                {
                    text = Text;
                }
            }

            // With the default limit of 12, pasting 15 characters keeps the first 12. If those
            // equal the current Text, no event fires.
            if (text.Length > maxChars)
            {
                text = text.Substring(0, maxChars);
            }

            if (text != Text)
            {
                OnTextChanged(new TextChangedEventArgs(text));
            }

            Text = text;
            staticStyle.fontSize = prevFontSize;
        }

        public void Focus()
        {
            GUI.FocusControl(UniqueID.ToString());
        }

        override protected void ObjectOnGUI()
        {
        }

        public int MaxChars
        {
            get
            {
                return maxChars;
            }
            set
            {
                maxChars = value;
            }
        }

        public int FontSize
        {
            get;
            set;
        }

        protected void OnTextChanged(TextChangedEventArgs e)
        {
            if (TextChanged != null)
            {
                TextChanged(this, e);
            }
        }
    }
}
