namespace PokeMon
{
    /// <summary>
    /// Tile class of a map cell (the map data's zd value). 0 is a joint that links to any tile;
    /// the rules for stepping between classes are in Entity.TestMoveStateChange.
    /// </summary>
    public enum EWalkable
    {
        V1 = 1,     // blocked
        V2 = 2,     // water
        V3 = 3,     // land
        V4 = 4,     // side
        V5 = 5,     // cave
        V6 = 6,     // grass
        V7 = 7,     // slide down
        V8 = 8,     // slide up
        V9 = 9,     // slide right
        V10 = 10,   // slide left
        V11 = 11,   // bridge enter
        V12 = 12,   // bridge leave
        V13 = 13,   // reside
        V14 = 14,   // ice
    }
}
