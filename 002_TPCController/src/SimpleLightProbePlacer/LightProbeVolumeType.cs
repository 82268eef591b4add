/*
 * Enumerates two volume kinds, Fixed as zero and Float as one.
 */
namespace SimpleLightProbePlacer
{
    public enum LightProbeVolumeType
    {
        Fixed = 0,
        Float = 1
    }
}
