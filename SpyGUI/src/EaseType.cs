/*
 * Names 35 easing curves with fixed integer values from 0 to 34. The explicit numbers keep each
 * name's value stable wherever the enum is stored or compared as an int.
 */
using UnityEngine;

public enum EaseType
{
    easeInQuad = 0,
    easeOutQuad = 1,
    easeInOutQuad = 2,
    easeInCubic = 3,
    easeOutCubic = 4,
    easeInOutCubic = 5,
    easeInQuart = 6,
    easeOutQuart = 7,
    easeInOutQuart = 8,
    easeInQuint = 9,
    easeOutQuint = 10,
    easeInOutQuint = 11,
    easeInSine = 12,
    easeOutSine = 13,
    easeInOutSine = 14,
    easeInExpo = 15,
    easeOutExpo = 16,
    easeInOutExpo = 17,
    easeInCirc = 18,
    easeOutCirc = 19,
    easeInOutCirc = 20,
    /// <summary>
    /// Linear sits at 21 among the curved types rather than first, so code using the value must use
    /// this number.
    /// </summary>
    linear = 21,
    spring = 22,
    spring2 = 23,
    spring3 = 24,
    easeInBounce = 25,
    easeOutBounce = 26,
    easeInOutBounce = 27,
    easeInBack = 28,
    easeOutBack = 29,
    easeInOutBack = 30,
    easeInElastic = 31,
    easeOutElastic = 32,
    easeInOutElastic = 33,
    punch = 34,
}
