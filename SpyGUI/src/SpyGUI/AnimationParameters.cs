/*
 * Data for one animated value: start and end values, duration defaulting to 1, easing, looping and
 * a curve.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SpyGUI
{
    public class AnimationParameters
    {
        public float StartValue;
        public float EndValue;
        public float Duration = 1;
        public EaseType EaseType;
        public LoopType LoopType;
        public AnimationCurve Curve;
    }
}
