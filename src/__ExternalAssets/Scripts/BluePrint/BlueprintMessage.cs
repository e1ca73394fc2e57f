/*
 * Messages the blueprint editor shows when a wall or room is rejected.
 */
namespace BluePrint
{
    public enum BlueprintMessage
    {
        DiagonalWall,
        CrossingWalls,
        RoomTooSmall,
        RoomNotClosed
    }
}
