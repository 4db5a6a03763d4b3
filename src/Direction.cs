/*
 * Lists the four facing directions, each value a separate single bit.
 */
namespace solleRen
{
    public enum Direction { Up = 0x0001, Down = 0x0002, Left = 0x0004, Right = 0x0008 }
}
