/*
 * Holds only an empty Load method, so calling it changes nothing. The class is marked Obsolete, so
 * any code that uses it is flagged with a warning.
 */
using DordeVan.Mobile.Maui;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Controls;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Services;
using Velveno.Hunter.Viewmodels;
using Velveno.Identity.Api.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Storage;
using SQLite;
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Velveno.Hunter.Infrastructure;
[Obsolete]
public class InfrastructureModule
{
    public void Load()
    {
    }
}
