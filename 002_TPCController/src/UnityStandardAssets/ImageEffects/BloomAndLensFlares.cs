/*
 * Defines the HDR bloom choice (Auto, On, Off) and screen or additive blending.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public enum HDRBloomMode
    {
        Auto,
        On,
        Off,
    }

    public enum BloomScreenBlendMode
    {
        Screen = 0,
        Add = 1,
    }
}
