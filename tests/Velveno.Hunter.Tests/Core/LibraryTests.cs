// The parts 001 and 003 decide on their own: the QR code payload and the typed sync lists.
using System.Security.Cryptography;
using DordeVan.Mobile.Maui.Models;
using DordeVan.Mobile.Maui.Services;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Velveno.Hunter.Api.Client;
using Xunit;

namespace Velveno.Hunter.Tests.Core;

public class LibraryTests
{
    [Fact]
    public void QrCodeReadGivesBackTheWrittenDeclaration()
    {
        // A fresh 2048-bit pair for each run: ExportCspBlob(false) gives only the public key and
        // ExportCspBlob(true) the private key as well, each passed base64-encoded.
        using var rsa = new RSACryptoServiceProvider(2048);
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["AppConfig:Qr:PublicKey"] = Convert.ToBase64String(rsa.ExportCspBlob(false)),
            ["AppConfig:Qr:PrivateKey"] = Convert.ToBase64String(rsa.ExportCspBlob(true)),
            ["AppConfig:Qr:Uri"] = "http://127.0.0.1/qr",
        }).Build();
        // The service receives its keys and base URI through IConfiguration under AppConfig:Qr,
        // built in memory here.
        var service = new QRCodeService(configuration);
        var declaration = new QrCodeDeclaration("12345678901234", new DateTime(2026, 12, 14, 8, 30, 0), 3, "Canard colvert", "Affût", false, "80");

        var url = service.Write(declaration);
        var read = service.Read(url);

        Assert.StartsWith("http://127.0.0.1/qr/", url);
        // Comparing the JSON of both objects checks each field Json.NET writes, without depending
        // on how QrCodeDeclaration defines equality.
        Assert.Equal(JsonConvert.SerializeObject(declaration), JsonConvert.SerializeObject(read));
        // A URL that does not start with the configured URI reads as null rather than throwing.
        Assert.Null(service.Read("http://elsewhere/" + url));
    }

    [Fact]
    public void SynchroListKeepsEachEntityType()
    {
        var id = Guid.NewGuid();
        var entities = new List<SynchroEntity>
        {
            new Species { Id = id, Name = "Bécasse" },
            new Department { Id = Guid.NewGuid(), Code = "80", Name = "Somme" },
            new Grouping { Id = Guid.NewGuid(), DepartmentCode = "80", MaxCollective = 10, CollectivePin = CollectivePin.Warn },
        };

        var json = JsonConvert.SerializeObject(entities);
        var read = JsonConvert.DeserializeObject<List<SynchroEntity>>(json);

        // The "typename" property written for each entity is what lets a List<SynchroEntity> be
        // read back as Species, Department and Grouping, in list order, instead of as the base
        // type.
        Assert.Contains("\"typename\":\"Species\"", json);
        Assert.Equal(new[] { typeof(Species), typeof(Department), typeof(Grouping) }, read.Select(e => e.GetType()));
        Assert.Equal("Bécasse", ((Species)read[0]).Name);
        Assert.Equal(id, read[0].Id);
        Assert.Equal(CollectivePin.Warn, ((Grouping)read[2]).CollectivePin);
    }
}
