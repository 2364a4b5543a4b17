/*
 * Logging contract: a start call, a user id, and error and event tracking with optional string
 * properties.
 */
using System;
using System.Collections.Generic;

namespace Velveno.Hunter.Services;

public interface ILogService
{
    void Start(string crashReportKey);

    void SetUserId(string login);

    void TrackError(Exception exception, IDictionary<string, string> properties = null);

    void TrackEvent(string name, IDictionary<string, string> properties = null);
}
