namespace Calnovik.Shared.Licensing
{
    /// <summary> Product license info. </summary>
    public sealed class ProductLicenseInfo
    {
        /// <summary> Gets or sets the activation info content. </summary>
        public string ActivationInfo { get; set; }

        /// <summary> Gets or sets the signature. </summary>
        public string Signature { get; set; }
    }
}
