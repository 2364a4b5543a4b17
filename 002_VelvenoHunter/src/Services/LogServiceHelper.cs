/*
 * Builds the property dictionary for log calls. It starts with three values read from Preferences,
 * where a missing key gives an empty string, and then adds the caller's pairs.
 */
using Microsoft.Maui.Storage;
using System.Collections.Generic;

namespace Velveno.Hunter.Services;

public class LogServiceHelper
{
    public static Dictionary<string, string> CreateLogInfo(params (string Key, string Value)[] args)
    {
        try
        {
            var logInfo = new Dictionary<string, string>
            {
                { "id_gu", Preferences.Get("id_gu", string.Empty) },
                { "last_reset", Preferences.Get("last_reset", string.Empty) },
                { "deviceid", Preferences.Get("deviceid", string.Empty) }
            };
            // An explicit null array is skipped, leaving only the three preference values.
            if (args != null)
                for (int i = 0; i < args.Length; i++)
                {
                    var item = args[i];
                    // TryAdd keeps the first value for each key, so a pair that reuses a
                    // preference key or repeats an earlier key is dropped.
                    logInfo.TryAdd(item.Key, item.Value);
                }

            return logInfo;
        }
        catch
        {
            // Any failure yields an empty dictionary instead of an exception.
            return new Dictionary<string, string>();
        }
    }
}
