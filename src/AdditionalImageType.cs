/*
 * Picks the extra image written beside each DNG; Default writes none.
 */
namespace RawBaker
{
    public enum AdditionalImageType
    {
        Default,
        TIFF,
        JPEG,
        PNG
    }
}
