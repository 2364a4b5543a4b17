/*
 * Contract for saving a file from a stream or base64 text, and for loading a declaration picture's
 * two files; SynchroClient checks each returned stream for null.
 */
namespace Velveno.Hunter.Api.Client
{
    using System.IO;

    public interface IFileManager
    {
        void SaveFile(Stream file, string name);
        void SaveFile(string fileAsB64, string name);
        (MemoryStream FirstFile, MemoryStream SecondFile) GetFiles(DeclarationPicture declaration);
    }
}
