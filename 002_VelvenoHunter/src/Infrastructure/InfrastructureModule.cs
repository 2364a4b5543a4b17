using CommunityToolkit.Maui.Storage;
using DordeVan.Mobile.Infrastructure.Maui;
using DordeVan.Mobile.Maui;
using DordeVan.Mobile.Maui.Grid;
using DordeVan.Mobile.Maui.ViewService;
using DordeVan.Mobile.Maui.ViewService.Mock;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Controls;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Model;
using Velveno.Hunter.Resources.Strings;
using Velveno.Hunter.Services;
using Velveno.Hunter.ViewModels;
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
/// <summary>
/// Empty; kept only for compatibility.
/// </summary>
[Obsolete]
public class InfrastructureModule
{
    public void Load()
    {
    }
}
