/*
 * Vertex layouts: position and UV, then adding colour, then colour and normal.
 */
namespace Rat.Gra {
    public enum VDefSetType{
        PosUv = 0,
        PosUvCol = 1,
        PosUvColN = 2
    }
}
