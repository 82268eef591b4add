/*
 * Two tuning levels, Basic as zero and Complex as one.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public enum TweakMode34
    {
        Basic,
        Complex,
    }
}
