/*
 * Abstract logging base in which every constructed instance becomes the static Instance, the last
 * one replacing earlier ones. This lets code without injection, such as the sync job, reach it.
 */
using System;
using System.Collections.Generic;

namespace Velveno.Hunter.Services;

public abstract class BaseLogService : ILogService
{
    public static ILogService Instance { get; private set; }

    public BaseLogService()
    {
        Instance = this;
    }

    public abstract void Start(string crashReportKey);

    public abstract void SetUserId(string login);

    public abstract void TrackError(Exception exception, IDictionary<string, string> properties = null);

    public abstract void TrackEvent(string name, IDictionary<string, string> properties = null);
}
