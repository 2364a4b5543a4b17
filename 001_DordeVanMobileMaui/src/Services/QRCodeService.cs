/*
 * Packs a QrCodeDeclaration into a URL under the configured base URI, and unpacks it again, using
 * hybrid encryption. Write serializes the declaration to JSON and encrypts it with a fresh
 * TripleDES key and IV. It then encrypts that key with RSA using the public key blob, and joins
 * the encrypted key, the IV and the ciphertext with underscores. Read reverses these steps with
 * the private key blob. All three settings are read once from configuration in the constructor.
 */
using DordeVan.Mobile.Maui.Models;
using DordeVan.Mobile.Maui.Models.Config;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DordeVan.Mobile.Maui.Services;

/// <summary>
/// Service de gestion des QRCode
/// </summary>
public class QRCodeService : IQRCodeService
{
    /// <summary>
    /// Clé de chiffrement publique
    /// </summary>
    private readonly string publicKey;
    /// <summary>
    /// Clé de chiffrement privée
    /// </summary>
    private readonly string privateKey;
    /// <summary>
    /// Base uri d'integration
    /// </summary>
    private readonly string baseUri;

    public QRCodeService(IConfiguration configuration)
    {
        // GetRequiredSection throws when the section is absent, so a missing configuration fails
        // at construction rather than on first use.
        var cfg = configuration.GetRequiredSection(DefaultAppConfig.AppConfigSection).Get<DefaultAppConfig>();

        this.publicKey = cfg.Qr.PublicKey;
        this.privateKey = cfg.Qr.PrivateKey;
        this.baseUri = cfg.Qr.Uri;
    }

    /// <summary>
    /// Lecture du message contenu dans le QRCode
    /// </summary>
    /// <param name="url">url du QR</param>
    /// <returns>Message du QR</returns>
    public QrCodeDeclaration? Read(string url)
    {
        // The trailing slash matches the separator Write inserts, so only URLs produced under the
        // same base URI are accepted.
        var uriRefClient = this.baseUri + "/";
        if (url.StartsWith(uriRefClient))
        {
            var urlToken = url.Substring(uriRefClient.Length);
            // All three parts are Base64, whose alphabet has no underscore, so a URL from Write
            // splits into exactly three pieces; fewer pieces make the indexing below throw.
            var key = urlToken.Split('_')[0];
            var iv = urlToken.Split('_')[1];
            var value = urlToken.Split('_')[2];

            // The RSA step must run first because it recovers the TripleDES key needed to decrypt
            // the payload.
            var symKey = DecryptAsymetric(key, this.privateKey);
            var decryptValue = this.DecryptSymetric(value, symKey, Convert.FromBase64String(iv));

            return JsonConvert.DeserializeObject<QrCodeDeclaration>(decryptValue);
        }
        else
        {
            // Any URL outside the base URI, such as one from another QR source, yields null
            // instead of an exception.
            return null;
        }
    }

    /// <summary>
    /// Écriture du message dans le QRCode
    /// </summary>
    /// <param name="declaration">message à écrire</param>
    /// <returns>URI du QR</returns>
    public string Write(QrCodeDeclaration declaration)
    {
        // 1 serialisation
        var jsonPayload = JsonConvert.SerializeObject(declaration);

        // 2 encrypt payload
        var symEnc = this.EncryptSymetric(jsonPayload);

        // 3 encrypt key
        var encryptedKey = this.EncryptASymetric(symEnc.Key, this.publicKey);

        // 4 wrap key and payload in url
        var value = $"{encryptedKey}_{Convert.ToBase64String(symEnc.IV)}_{symEnc.Value}";
        // The slash here is the same separator that Read strips with uriRefClient.
        var url = this.baseUri + "/" + value;

        // 5 wrap message in url
        return url;
    }

    #region Symetric Methods
    private string DecryptSymetric(string valueEncrypted, byte[] symKey, byte[] symIv)
    {
        // Read byte array from encoded string
        using (TripleDESCryptoServiceProvider tdesAlgorithm = new TripleDESCryptoServiceProvider())
        {
            tdesAlgorithm.Key = symKey;
            tdesAlgorithm.IV = symIv;
            var input = new MemoryStream(Convert.FromBase64String(valueEncrypted));
            var output = new MemoryStream();
            // Decryption reads through the stream, so the padding is removed before the bytes are
            // copied out.
            var decStream = new CryptoStream(input, tdesAlgorithm.CreateDecryptor(), CryptoStreamMode.Read);
            decStream.CopyTo(output);
            byte[] decryptBytes = output.ToArray();
            decStream.Close();
            input.Close();
            output.Close();

            return new UTF8Encoding().GetString(decryptBytes);
        }
    }

    /// <summary>
    /// A new TripleDESCryptoServiceProvider generates a random key and IV. Both are returned so
    /// Write can encrypt the key and place the IV in the URL.
    /// </summary>
    private SymetricEnc EncryptSymetric(string value)
    {
        // Read byte array from string
        using (TripleDESCryptoServiceProvider tdesAlgorithm = new TripleDESCryptoServiceProvider())
        {
            var output = new MemoryStream();
            var encStream = new CryptoStream(output, tdesAlgorithm.CreateEncryptor(), CryptoStreamMode.Write);
            byte[] plainText = new UTF8Encoding().GetBytes(value);
            encStream.Write(plainText, 0, plainText.Length);
            // FlushFinalBlock writes the padded last block; without it, output would lack the
            // final ciphertext bytes.
            encStream.FlushFinalBlock();
            byte[] encryptBytes = output.ToArray();
            encStream.Close();
            output.Close();

            return new SymetricEnc()
            {
                Key = tdesAlgorithm.Key,
                IV = tdesAlgorithm.IV,
                Value = Convert.ToBase64String(encryptBytes)
            };
        }
    }
    #endregion Symetric Methods

    #region Asymetric Methods
    private byte[] DecryptAsymetric(string key, string privateKey)
    {
        using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
        {
            var bytesPrivateKey = Convert.FromBase64String(privateKey);
            // The configured key must be a Base64 CSP key blob, which is the format ImportCspBlob
            // expects.
            rsa.ImportCspBlob(bytesPrivateKey);
            return rsa.Decrypt(Convert.FromBase64String(key), true);
        }
    }

    private string EncryptASymetric(byte[] symKey, string publicKey)
    {
        using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
        {
            var bytesPublicKey = Convert.FromBase64String(publicKey);
            rsa.ImportCspBlob(bytesPublicKey);
            // The true argument selects OAEP padding, which DecryptAsymetric must also use to
            // recover the key.
            return Convert.ToBase64String(rsa.Encrypt(symKey, true));
        }
    }
    #endregion Asymetric Methods
}
