namespace DordeVan.Mobile.Maui.Models.Config
{
    /// <summary>
    ///     Object representing the application config
    /// </summary>
    public class DefaultAppConfig
    {
        /// <summary>
        /// Section name that the configuration is bound from; it must match the key in the
        /// configuration source.
        /// </summary>
        internal const string AppConfigSection = "AppConfig";

        /// <summary>
        ///     Environment name
        /// </summary>
        public string Env { get; set; }

        /// <summary>
        ///     Url to the identity server
        /// </summary>
        public string IdentityUrl { get; set; }

        /// <summary>
        ///     Key to use for crash reports
        /// </summary>
        public string CrashReportKey { get; set; }

        /// <summary>
        ///     Path to the store
        /// </summary>
        public string StoreLink { get; set; }

        /// <summary>
        ///     QR Config
        /// </summary>
        public QRConfig Qr { get; set; }

        /// <summary>
        ///     Default contsructor
        /// </summary>
        public DefaultAppConfig()
        {
            // Qr is created eagerly so that Qr.Uri and the keys can be read without a null check
            // when the section has no Qr entry.
            Qr = new QRConfig();
        }
    }

    /// <summary>
    ///     Objecet representing the QR code config
    /// </summary>
    public class QRConfig
    {
        /// <summary>
        ///     Public key
        /// </summary>
        public string PublicKey { get; set; }

        /// <summary>
        ///     Private key
        /// </summary>
        public string PrivateKey { get; set; }

        /// <summary>
        ///     Url of the QR Code
        /// </summary>
        public string Uri { get; set; }
    }
}
