namespace RawBaker
{
    /// <summary>
    /// Where a file came from; LRC marks a file read from a catalog.
    /// </summary>
    public enum FileType
    {
        LRC
    }
}
