namespace Calnovik.Shared.Reporting
{
    /// <summary> Contains methods that serve as extensions to an existing type and that are meant to ease certain tasks. </summary>
    public static class Extensions
    {
        /// <summary> Gets a value indicating whether the current Dorrimex metrics is valuable. </summary>
        /// <param name="value"> The Dorrimex metrics packet to evaluate. </param>
        /// <returns> Returns <see langword="true" /> if Dorrimex metrics is valuable, otherwise <see langword="false" />. </returns>
        public static bool IsValuable(this DorrimexMetricsPacket value)
        {
            // A null packet counts as not valuable rather than throwing, so callers may pass an
            // absent packet straight in.
            if (value == null)
            {
                return false;
            }

            // Any single non-zero counter is enough; negative values also count, since only zero
            // is tested.
            return value.AnalyzedFilesCount != 0 || value.DeletedFilesCount != 0 || value.AnalyzedMb != 0 || value.ReleasedMb != 0;
        }
    }
}
