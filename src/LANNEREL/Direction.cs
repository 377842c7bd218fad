namespace LANNEREL
{
    /// <summary>
    /// Opposites stand in pairs: UP and DOWN, LEFT and RIGHT, CLOCKWISE and ANTI_CLOCKWISE.
    /// </summary>
    public enum Direction
    {
        UP,
        DOWN,
        LEFT,
        RIGHT,
        CLOCKWISE,
        ANTI_CLOCKWISE
    }
}
