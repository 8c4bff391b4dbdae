/*
 * Medal levels, with None first so that it is the enum's default value.
 */
namespace RetroRatRace.GameWorld.Entities.ResultsIntermission
{
    public enum Medal
    {
        None,
        Bronze,
        Silver,
        Gold,
    }
}
