/*
 * Stores and loads the sample pictures of declarations. SaveFile turns a stream or a base64 string
 * into bytes, and PersistFile writes them under AppDataDirectory/Samples. GetFiles reads a
 * declaration's one or two pictures back from that folder. It falls back to base64 values kept in
 * Preferences when the running version is older than 1.26.12 or the first file is not on disk.
 * File-system failures are logged through the log service and show up as false flags or null
 * streams instead of exceptions.
 */
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Services;
using Velveno.Hunter.Viewmodels;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velveno.Hunter.Infrastructure;

public class FileManager : IFileManager
{
    // SAMPLE_DIRECTORY defines the directory used for persisting samples in a backup dir used by maui
    public const string SAMPLE_DIRECTORY = "Samples";

    private readonly ILogService logService;

    public FileManager(ILogService logService)
    {
        this.logService = logService;
    }

    /// <summary>
    /// A null declaration gives (null, null). If both files are on disk, both streams come back. If
    /// only the first is on disk, the second stream is null, whether there is no second name or
    /// that file is missing or unreadable. If the first is not on disk, the whole pair is read from
    /// Preferences.
    /// </summary>
    public (MemoryStream? FirstFile, MemoryStream? SecondFile) GetFiles(DeclarationPicture declaration)
    {
        if (declaration == null)
        {
            logService.TrackError(new NullReferenceException(), LogServiceHelper.CreateLogInfo(("info", $"Declaration is null on FileManager.GetFile")));
            return (null, null);
        }

        if (ShouldUseNewPersistanceSystem() is false)
        {
            return GetFileFromPreference(declaration.FirstFileName, declaration.SecondFileName);
        }

        // Creates the Samples folder if it is missing. The result is ignored, so a failure here is
        // only logged and reading carries on.
        EnsureDirectory(GetFileAbsolutePath(declaration.FirstFileName));

        // Try to read from new persistance system
        var firstFileResult = GetPersistedFile(declaration.FirstFileName);

        // For the second file, we need to handle the case where it doesn't exist
        var secondFileResult = declaration.SecondFileName != null 
            ? GetPersistedFile(declaration.SecondFileName)
            : (false, (byte[])null);

        // Check if the first file was read from new persistance system
        if (firstFileResult.Item1 && secondFileResult.Item1)
        {
            // Each stream wraps the bytes read from disk, starts at position 0 and belongs to the
            // caller.
            return (new MemoryStream(firstFileResult.Item2), new MemoryStream(secondFileResult.Item2));
        }

        // Check if the first file was read from new persistance system
        if (firstFileResult.Item1 && !secondFileResult.Item1)
        {
            return (new MemoryStream(firstFileResult.Item2), null);
        }

        // We still need to read from old system
        return GetFileFromPreference(declaration.FirstFileName, declaration.SecondFileName);
    }

    /// <summary>
    /// Because the method is async void, callers cannot await it or see when the write ends. A null
    /// stream is ignored. Otherwise the stream is copied into memory from its current position
    /// before the bytes are written.
    /// </summary>
    public async void SaveFile(Stream file, string fileName)
    {
        if (file == null)
            return;

        byte[] fileBytes;

        using (var memoryStream = new MemoryStream())
        {
            file.CopyTo(memoryStream);
            fileBytes = memoryStream.ToArray();
        }

        // PersistFile has already logged the underlying exception, so this adds a second entry, a
        // FileSaveException that names the file.
        var result = await PersistFile(fileBytes, fileName);
        if(!result.Item1)
        {
            var additionalInfo = LogServiceHelper.CreateLogInfo(
                ("FileManager", $"(Stream file, string fileName)"),
                ("filename", fileName));

            logService.TrackError(new FileSaveException(fileName), additionalInfo);
        }
        
    }

    /// <summary>
    /// A null or empty string is ignored. Otherwise the string is decoded from base64 and written
    /// the same way as in the stream overload, again as async void.
    /// </summary>
    public async void SaveFile(string fileAsB64, string fileName)
    {
        if (string.IsNullOrEmpty(fileAsB64))
            return;

        var result = await PersistFile(Convert.FromBase64String(fileAsB64), fileName);
        if (!result.Item1)
        {
            // This log entry carries the full base64 content along with the file name.
            var additionalInfo = LogServiceHelper.CreateLogInfo(
                ("FileManager", $"(string fileAsB64, string fileName)"),
                ("filename", fileName),
                ("fileContent", fileAsB64));

            logService.TrackError(new FileSaveException(fileName), additionalInfo);
        }
    }

    /// <summary>
    /// File.Create overwrites any existing file with the same name. The method returns (true, null)
    /// on success, or (false, exception) after logging the error.
    /// </summary>
    private async Task<(bool, Exception)> PersistFile(byte[] file, string fileName)
    {
        var fileAbsolutePath = GetFileAbsolutePath(fileName);
        EnsureDirectory(fileAbsolutePath);
        try
        {
            using (var sampleStream = new MemoryStream(file))
            {
                using (var outputStream = File.Create(fileAbsolutePath))
                {
                    await sampleStream.CopyToAsync(outputStream);
                }
            }
        }
        catch (Exception ex)
        {
            var additionalInfo = LogServiceHelper.CreateLogInfo(
                ("FileManager", $"PersistFile(byte[] file, string fileName)"),
                ("filename", fileName));

            logService.TrackError(ex, additionalInfo);
            return (false, ex);
        }

        return (true, null);
    }

    // Fonction pour récupérer et utiliser les fichiers
    public (bool, byte[]?) GetPersistedFile(string fileName)
    {
        // A missing file gives (false, null) without logging. A read error gives the same result
        // after logging, so callers cannot tell the two cases apart.
        var fileAbsolutePath = GetFileAbsolutePath(fileName);
        if (File.Exists(fileAbsolutePath) is not true)
        {
            return (false, null);
        }

        try
        {
            return (true, File.ReadAllBytes(fileAbsolutePath));
        }
        catch (Exception ex)
        {
            var additionalInfo = LogServiceHelper.CreateLogInfo(
                ("FileManager", $"GetPersistedFile(string fileName)"),
                ("filename", fileName));

            logService.TrackError(ex, additionalInfo);
            return (false, null);
        }
    }

    /// <summary>
    /// For example, fileName "a.jpg" becomes &lt;AppDataDirectory&gt;/Samples/a.jpg.
    /// </summary>
    private static string GetFileAbsolutePath(string fileName)
    {
        return Path.Combine(FileSystem.Current.AppDataDirectory, SAMPLE_DIRECTORY, fileName);
    }

    /// <summary>
    /// CreateDirectory does nothing when the folder already exists. Any failure is logged and
    /// returned as false.
    /// </summary>
    private bool EnsureDirectory(string filePath)
    {
        try
        {
            return Directory.CreateDirectory(Path.GetDirectoryName(filePath)!).Exists;
        }
        catch (Exception)
        {
            var additionalInfo = LogServiceHelper.CreateLogInfo(("info", $"FileManager.EnsureDirectory(string filename)"),
                    ("filename", filePath));

            logService.TrackError(new NullReferenceException(), additionalInfo);
            return false;
        }
        
    }

    /// <summary>
    /// Compares the running app version with 1.26.12. For example, "1.26.12" and "1.27.0" give
    /// true, "1.26.11" gives false, and a version string that cannot be parsed also gives false,
    /// which keeps the Preferences path.
    /// </summary>
    private static bool ShouldUseNewPersistanceSystem()
    {
        if (Version.TryParse(VersionTracking.CurrentVersion, out var result) is false)
            return false;

        // New persistance system was added in version 1.26.12
        if (result >= new Version(1, 26, 12))
            return true;
    
        return false;
    }

    /// <summary>
    /// Both keys must be in Preferences, and each value is decoded from base64 into its own stream.
    /// If either key is missing, the log records which of the two exist and the method returns
    /// (null, null), so a lone first picture is not returned here.
    /// </summary>
    public (MemoryStream? firstFile, MemoryStream? secondFile) GetFileFromPreference(string firstFileName, string secondFileName)
    {
        var firstFileExist = Preferences.ContainsKey(firstFileName);
        var secondFileExist = Preferences.ContainsKey(secondFileName);

        if (firstFileExist && secondFileExist)
        {
            var firstFile = Preferences.Get(firstFileName, string.Empty);
            var secondFile = Preferences.Get(secondFileName, string.Empty);
            return (new MemoryStream(Convert.FromBase64String(firstFile)), new MemoryStream(Convert.FromBase64String(secondFile)));
        }

        var additionalInfo = LogServiceHelper.CreateLogInfo(("info", $"first file or second file not exist."),
                ("firstFileExist", firstFileExist.ToString()),
                ("secondFileExist", secondFileExist.ToString()));

        logService.TrackError(new NullReferenceException(), additionalInfo);
        return (null, null);
    }
}
