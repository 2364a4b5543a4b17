namespace Velveno.Hunter.Infrastructure;

/// <summary>
/// A sample picture could not be written to the sample folder.
/// </summary>
public class FileSaveException : Exception
{
    public FileSaveException(string fileName) : base($"The file {fileName} could not be saved.")
    {
    }
}
