using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace SpyGUI
{
    /// <summary>
    /// Moves float properties of objects over time, found by name through reflection. It runs on
    /// real time, so UI animates while Time.timeScale is 0.
    /// </summary>
    public class PropertyAnimator : MonoBehaviour
    {
        #region Private Classes
        private class Animation
        {
            public object target;
            public PropertyInfo property;
            public AnimationParameters parameters;
            public float passedTime;
        }
        #endregion

        #region Private Static Fields
        private static PropertyAnimator instance;
        #endregion

        #region Private Fields
        private List<Animation> animations = new List<Animation>();
        private float lastTime;
        #endregion

        #region Singleton
        /// <summary>
        /// The first call makes the animator on a new GameObject that survives scene loads.
        /// </summary>
        public static PropertyAnimator Instance()
        {
            if (instance == null)
            {
                GameObject animatorObject = new GameObject("PropertyAnimator");
                DontDestroyOnLoad(animatorObject);
                instance = animatorObject.AddComponent<PropertyAnimator>();
            }
            return instance;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets the property to StartValue at once and replaces any animation of the same property
        /// of the same target.
        /// </summary>
        public void AnimateProperty(object target, string propertyName, AnimationParameters parameters)
        {
            animations.RemoveAll(x => x.target == target && x.property.Name == propertyName);

            Animation animation = new Animation();
            animation.target = target;
            animation.property = target.GetType().GetProperty(propertyName);
            animation.parameters = parameters;
            animation.passedTime = 0;
            animations.Add(animation);

            animation.property.SetValue(target, parameters.StartValue);
        }
        #endregion

        #region Unity Functions
        private void Awake()
        {
            lastTime = Time.realtimeSinceStartup;
        }

        private void Update()
        {
            float deltaTime = Time.realtimeSinceStartup - lastTime;
            lastTime = Time.realtimeSinceStartup;

            // Walked backwards so finished animations can be removed on the way.
            for (int i = animations.Count - 1; i >= 0; --i)
            {
                Animation animation = animations[i];
                AnimationParameters parameters = animation.parameters;
                animation.passedTime += deltaTime;

                float t = animation.passedTime / parameters.Duration;
                if (parameters.LoopType == LoopType.Loop)
                {
                    t = t % 1;
                }
                else if (parameters.LoopType == LoopType.PingPong)
                {
                    // One cycle goes there and back: 0 to 1 in the first half, 1 to 0 in the second.
                    t = t % 2;
                    if (t > 1)
                    {
                        t = 2 - t;
                    }
                }
                else if (t >= 1)
                {
                    animation.property.SetValue(animation.target, parameters.EndValue);
                    animations.RemoveAt(i);
                    continue;
                }

                float progress = Ease(parameters.EaseType, t);
                float value = parameters.StartValue * (1 - progress) + parameters.EndValue * progress;
                animation.property.SetValue(animation.target, value);
            }
        }
        #endregion

        #region Easing
        /// <summary>
        /// The share of the way from the start to the end value at time t, t going from 0 to 1.
        /// Every curve gives 0 at 0 and 1 at 1; some overshoot on the way. punch starts and ends at
        /// 0: a kick toward the end value that shakes back to the start.
        /// </summary>
        private static float Ease(EaseType easeType, float t)
        {
            switch (easeType)
            {
                case EaseType.easeInQuad:
                    return t * t;
                case EaseType.easeOutQuad:
                    return 1 - (1 - t) * (1 - t);
                case EaseType.easeInOutQuad:
                    return t < 0.5f ? 2 * t * t : 1 - MathF.Pow(2 - 2 * t, 2) / 2;
                case EaseType.easeInCubic:
                    return t * t * t;
                case EaseType.easeOutCubic:
                    return 1 - MathF.Pow(1 - t, 3);
                case EaseType.easeInOutCubic:
                    return t < 0.5f ? 4 * t * t * t : 1 - MathF.Pow(2 - 2 * t, 3) / 2;
                case EaseType.easeInQuart:
                    return MathF.Pow(t, 4);
                case EaseType.easeOutQuart:
                    return 1 - MathF.Pow(1 - t, 4);
                case EaseType.easeInOutQuart:
                    return t < 0.5f ? 8 * MathF.Pow(t, 4) : 1 - MathF.Pow(2 - 2 * t, 4) / 2;
                case EaseType.easeInQuint:
                    return MathF.Pow(t, 5);
                case EaseType.easeOutQuint:
                    return 1 - MathF.Pow(1 - t, 5);
                case EaseType.easeInOutQuint:
                    return t < 0.5f ? 16 * MathF.Pow(t, 5) : 1 - MathF.Pow(2 - 2 * t, 5) / 2;
                case EaseType.easeInSine:
                    return 1 - MathF.Cos(t * MathF.PI / 2);
                case EaseType.easeOutSine:
                    return MathF.Sin(t * MathF.PI / 2);
                case EaseType.easeInOutSine:
                    return (1 - MathF.Cos(t * MathF.PI)) / 2;
                case EaseType.easeInExpo:
                    return t == 0 ? 0 : MathF.Pow(2, 10 * t - 10);
                case EaseType.easeOutExpo:
                    return t == 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
                case EaseType.easeInOutExpo:
                    if (t == 0 || t == 1)
                    {
                        return t;
                    }
                    return t < 0.5f ? MathF.Pow(2, 20 * t - 10) / 2 : (2 - MathF.Pow(2, 10 - 20 * t)) / 2;
                case EaseType.easeInCirc:
                    return 1 - MathF.Sqrt(1 - t * t);
                case EaseType.easeOutCirc:
                    return MathF.Sqrt(1 - (t - 1) * (t - 1));
                case EaseType.easeInOutCirc:
                    return t < 0.5f ? (1 - MathF.Sqrt(1 - 4 * t * t)) / 2 : (1 + MathF.Sqrt(1 - MathF.Pow(2 - 2 * t, 2))) / 2;
                case EaseType.linear:
                    return t;
                case EaseType.spring:
                    return Spring(t, 2.5f);
                case EaseType.spring2:
                    return Spring(t, 4.5f);
                case EaseType.spring3:
                    return Spring(t, 6.5f);
                case EaseType.easeInBounce:
                    return 1 - BounceOut(1 - t);
                case EaseType.easeOutBounce:
                    return BounceOut(t);
                case EaseType.easeInOutBounce:
                    return t < 0.5f ? (1 - BounceOut(1 - 2 * t)) / 2 : (1 + BounceOut(2 * t - 1)) / 2;
                case EaseType.easeInBack:
                    return BackIn(t, 1.70158f);
                case EaseType.easeOutBack:
                    return 1 - BackIn(1 - t, 1.70158f);
                case EaseType.easeInOutBack:
                    // The overshoot is widened by 1.525 so each half overshoots as much as the
                    // single-ended curves.
                    return t < 0.5f ? BackIn(2 * t, 1.70158f * 1.525f) / 2 : 1 - BackIn(2 - 2 * t, 1.70158f * 1.525f) / 2;
                case EaseType.easeInElastic:
                    return 1 - ElasticOut(1 - t);
                case EaseType.easeOutElastic:
                    return ElasticOut(t);
                case EaseType.easeInOutElastic:
                    return t < 0.5f ? (1 - ElasticOut(1 - 2 * t)) / 2 : (1 + ElasticOut(2 * t - 1)) / 2;
                case EaseType.punch:
                    return MathF.Sin(t * MathF.PI * 6) * (1 - t);
            }
            return t;
        }

        /// <summary>
        /// Overshoots the end and swings around it with a shrinking swing; halfTurns sets how often.
        /// </summary>
        private static float Spring(float t, float halfTurns)
        {
            return 1 - (1 - t) * (1 - t) * MathF.Cos(t * MathF.PI * halfTurns);
        }

        /// <summary>
        /// Four falling parabolas of shrinking height, meeting 1 at their tops.
        /// </summary>
        private static float BounceOut(float t)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (t < 1 / d)
            {
                return n * t * t;
            }
            if (t < 2 / d)
            {
                t -= 1.5f / d;
                return n * t * t + 0.75f;
            }
            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return n * t * t + 0.9375f;
            }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }

        /// <summary>
        /// Pulls back below 0 first; overshoot sets how far.
        /// </summary>
        private static float BackIn(float t, float overshoot)
        {
            return t * t * ((overshoot + 1) * t - overshoot);
        }

        /// <summary>
        /// Shoots past 1 and settles with a decaying sine, a period of 0.3.
        /// </summary>
        private static float ElasticOut(float t)
        {
            if (t == 0 || t == 1)
            {
                return t;
            }
            return MathF.Pow(2, -10 * t) * MathF.Sin((t - 0.075f) * 2 * MathF.PI / 0.3f) + 1;
        }
        #endregion
    }
}
