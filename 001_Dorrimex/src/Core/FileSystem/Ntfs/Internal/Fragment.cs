namespace Dorrimex.Core.FileSystem.Ntfs.Internal
{
    /// <summary>
    /// One run of a non-resident attribute: it starts at cluster Lcn of the volume and ends before
    /// virtual cluster NextVcn of the attribute; it starts where the previous run ended.
    /// </summary>
    internal struct Fragment
    {
        public Fragment(ulong lcn, ulong nextVcn)
        {
            Lcn = lcn;
            NextVcn = nextVcn;
        }

        public ulong Lcn { get; }

        public ulong NextVcn { get; }
    }
}
