namespace GGBoosters
{
    /// <summary>
    /// The names are part of the PlayerPrefs keys ("BoostersType" + name).
    /// </summary>
    public enum BoostersTypes
    {
        attack,
        block
    }
}
