/*
 * Contract that reads a QrCodeDeclaration from a URL string and writes one to a string.
 */
using DordeVan.Mobile.Maui.Models;

namespace DordeVan.Mobile.Maui.Services;

public interface IQRCodeService
{
    QrCodeDeclaration Read (string url);

    string Write (QrCodeDeclaration declaration);
}
