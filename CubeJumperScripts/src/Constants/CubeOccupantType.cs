/*
 * Bit values for what occupies or affects a cube. Each member after None is a distinct power of
 * two, so values can be combined with OR and tested with AND; for example, Jumper | Pill is 0x21.
 * A new member must take the next free bit, 0x100000, or it will overlap an existing one.
 */
namespace CubeJumper.Scripts.Constants
{
    public enum CubeOccupantType
    {
        None          = 0x0, // 0000 0000
        Jumper        = 0x1, // 0000 0001
        Flipping      = 0x2, // 0000 0010
        Slinky        = 0x4, // 0000 0100
        Electron      = 0x8, // 0000 1000
        Rascal        = 0x10, // 0001 0000
        Pill          = 0x20, // 0010 0000
        PowerUp       = 0x40, // 0100 0000
        RascalStart   = 0x80, // 1000 0000
        RascalEnd     = 0x100, // 1 0000 0000
        RascalPill    = 0x200, // 0010 0000 0000
        PlatformLocked = 0x400, //0100 0000 0000
        Barrier       = 0x800,
        Bomber        = 0x1000,
        Voided        = 0x2000,
        IndexCard     = 0x4000,
        Drawr         = 0x8000,
        Cardboard     = 0x10000,
        Firework      = 0x20000,
        Fly           = 0x40000,
        GoldenInfinity = 0x80000
    }
}
