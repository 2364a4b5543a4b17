namespace DordeVan.Mobile.Maui.Models
{
    /// <summary>
    ///     Symetric Encryption Model
    /// </summary>
    internal class SymetricEnc
    {
        /// <summary>
        ///     Initialisation vector
        /// </summary>
        public byte[] IV { get; set; }

        /// <summary>
        ///     Key
        /// </summary>
        public byte[] Key { get; set; }

        /// <summary>
        ///     Encoded value
        /// </summary>
        public string Value { get; set; }
    }
}
