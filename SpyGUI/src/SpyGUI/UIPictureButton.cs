/*
 * Draws a button, then draws textures grouped by a named state and by the button's render state,
 * each centered on the button and scaled by UIManager.VerticalScaleValue. SetState picks the named
 * group, and Render draws every texture listed for that group and the current render state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SpyGUI
{
    public class UIPictureButton : UIButton
    {
        #region Constructor

        public UIPictureButton(UIFrame Owner, params UIPositionParameter[] positionParameters)
            : base(Owner, positionParameters)
        {
            stateTextures = new Dictionary<string, Dictionary<UIButtonRenderState, List<Texture>>>();
            // stateName already holds "default" here because field initializers run before the
            // base constructor, so every button starts with a default group.
            AddButtonTextureState(stateName);
        }

        public UIPictureButton(params UIPositionParameter[] positionParameters)
            : this(UIManager.RootObject, positionParameters)
        {
        }
        #endregion

        #region Functions For Textures

        public void AddButtonTextureState(string stateName)
        {
            var dic = new Dictionary<UIButtonRenderState, List<UnityEngine.Texture>>();
            // Every render state gets an empty list, so Render can index any state of a known
            // group without a missing key.
            foreach (UIButtonRenderState state in Enum.GetValues(typeof(UIButtonRenderState)))
            {
                dic.Add(state, new List<Texture>());
            }
            // Adding a name that is already present throws, as Dictionary.Add does.
            stateTextures.Add(stateName, dic);
        }

        public void SetState(string newStateName)
        {
            // An unknown name is ignored and the current state stays.
            if (stateTextures.ContainsKey(newStateName))
            {
                stateName = newStateName;
            }
        }


        public string CurrentStateName
        {
            get
            {
                return stateName;
            }
        }

        private string stateName = "default";
        private Dictionary<string, Dictionary<UIButtonRenderState, List<Texture>>> stateTextures;

        public void AddTextureToRenderState(UIButtonRenderState renderState, Texture stateTexture, string textureStateName = "default")
        {
            // Throws if textureStateName was never added through AddButtonTextureState.
            stateTextures[textureStateName][renderState].Add(stateTexture);
        }


        #endregion

        #region Public Functions
        protected override void Render()
        {
            base.Render();
            foreach (var item in stateTextures[stateName][renderState])
            {
                // Both axes use VerticalScaleValue, so the aspect ratio is kept: a 64x32 texture
                // at scale 0.5 is drawn 32x16, with its left edge at AbsoluteCenterX minus 16.
                GUI.DrawTexture(new Rect(AbsoluteCenterX - item.width * UIManager.VerticalScaleValue / 2, AbsoluteCenterY - item.height * UIManager.VerticalScaleValue / 2, item.width * UIManager.VerticalScaleValue, item.height * UIManager.VerticalScaleValue), item);
            }
        }
        #endregion
    }
}
