/*
 * Lists five named modes for combining color components during image blending.
 */
namespace ImageBlending_CartoonArt
{
    public enum ColorComponentBlendType
    {
        Add,
        Subtract,
        Average,
        DescendingOrder,
        AscendingOrder
    }
}
