/*
 * Lists the effects that can play before results, each tagged with an IdAttribute number from 188
 * to 192.
 */
namespace RetroRatRace.GameWorld.Entities.PreResultsReward
{
    enum PreResultsEffects
    {
        [IdAttribute(188u)]
        None,
        [IdAttribute(189u)]
        BronzeFlyover,
        [IdAttribute(190u)]
        SilverFlyover,
        [IdAttribute(191u)]
        GoldFlyover,
        [IdAttribute(192u)]
        RedFlyover
    }
}
