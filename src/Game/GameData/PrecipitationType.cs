/*
 * Lists precipitation kinds: None (0), then Rain, Snow and Hail.
 */
namespace Game.GameData
{
    public enum PrecipitationType
    {
        None,
        Rain,
        Snow,
        Hail,
    }
}
