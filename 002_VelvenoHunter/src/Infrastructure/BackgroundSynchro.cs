using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Helpers;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Viewmodels;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Velveno.Hunter.Api.Client.SynchroClient;

namespace Velveno.Hunter.Infrastructure;
public partial class BackgroundSynchro : ObservableObject, DordeVan.Mobile.Maui.Infrastructure.ILoadingHandler, ISynchronizationService
{
    /// <summary>
    /// Raised after every sync that had a token, even when the sync call itself threw.
    /// </summary>
    public event EventHandler<EventArgs> SynchronizationCompleted;
    private readonly Services.ILogService logService;
    private readonly ISynchroClient synchroClient;
    private readonly IDateTimeService dateTimeService;
    private readonly TokenDomain tokenDomain;
    private readonly AppVersionDomain appVersionDomain;
    [ObservableProperty]
    private bool isRun = false;

    //SI true le Timer ne démarre pas, sert se synchro obtenue à la demande
    private bool isTimerStillRunning = false;
    private IDispatcherTimer timer = null;


    /// <summary>
    /// Runs a sync every 10 seconds on the UI dispatcher while the device has internet access.
    /// </summary>
    public BackgroundSynchro(
        Services.ILogService logService,
        ISynchroClient synchroClient, 
        IDateTimeService dateTimeService,
        TokenDomain tokenDomain,
        AppVersionDomain appVersionDomain)
    {
        this.logService = logService;
        this.synchroClient = synchroClient;
        this.dateTimeService = dateTimeService;
        this.tokenDomain = tokenDomain;
        this.appVersionDomain = appVersionDomain;
    }

    //CALLED By MAUI
    public void StartService()
    {
        // Unsubscribing first keeps repeated starts from attaching the handler twice.
        Connectivity.ConnectivityChanged -= ConnectivityOnConnectivityChanged;
        Connectivity.ConnectivityChanged += ConnectivityOnConnectivityChanged;
        StartTimer();
    }

    /// <summary>
    /// The flag stops a second start; StopTimer clears it, so the timer starts again once
    /// connectivity is back.
    /// </summary>
    public void StartTimer()
    {
        // on gère dans touts les cas si on peut démarrer le timer ou non. 
        if (isTimerStillRunning)
            return;

        isTimerStillRunning = true;

        if (timer is null)
        {
            // Created once and reused; later starts only restart it.
            timer = Application.Current.Dispatcher.CreateTimer();
            timer.Interval = TimeSpan.FromMilliseconds(10 * 1000); //every 10 seconds
            timer.Tick += Timer_Tick;
        }
        timer.Start();
    }

    public void StopTimer()
    {
        isTimerStillRunning = false;
        timer?.Stop();
    }

    /// <summary>
    /// async void because timer events cannot await; SynchroAsync catches network errors itself.
    /// </summary>
    private async void Timer_Tick(object sender, EventArgs e)
    {
        await SynchroAsync(false);
    }

    //Called by MAUI
    public void StopService()
    {
        Connectivity.ConnectivityChanged -= ConnectivityOnConnectivityChanged;
    }

    /// <summary>
    /// Connectivity loss stops the timer; regaining it restarts the timer if the flag allows.
    /// </summary>
    private void ConnectivityOnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        var hasInternet = Connectivity.Current.HasInternetAccess();
        if (hasInternet)
        {
            StartTimer();
        }
        else
        {
            StopTimer();
        }
    }

    /// <summary>
    /// Returns false when a sync is already running, there is no connection, there is no token, or
    /// a network error occurred.
    /// </summary>
    public async Task<bool> SynchroAsync(bool forcePull = false)
    {
        // On ne peut pas lancer plusieurs Synchros à la suite.
        if (isRun)
            return false;

        // IsRun also serves as the loading indicator through StartLoading and StopLoading.
        IsRun = true;

        if (!Connectivity.Current.HasInternetAccess())
        {
            IsRun = false;
            // Clearing the flag lets the next connectivity change start the timer again.
            isTimerStillRunning = false;
            StopTimer();
            return false;
        }
        var synchroResult = await RunSynchro(forcePull)
            .CatchErrorHttpHandler(HandleHttpErrorsOnSynchro)
            .ConfigureAwait(false);

        //Si la synchro a échoué, on stoppe les actions qui pourrait suivre.
        IsRun = false;
        if (!synchroResult)
        {
            return synchroResult;
        }

        IsRun = false;
        return true;
        
    }

    
    /// <summary>
    /// Network failures and timeouts end here: the run flag is released and the sync counts as
    /// failed.
    /// </summary>
    private Task<bool> HandleHttpErrorsOnSynchro()
    {
        IsRun = false;
        return Task.FromResult(false);
    }

    /// <summary>
    /// The token is fetched before each run so an expired one is never sent.
    /// </summary>
    private async Task<bool> RunSynchro(bool forcePull)
    {
        //on garantie de toujours avoir le token a jour !
        var accessToken = await tokenDomain.GetAccessToken()
            .ConfigureAwait(false);

        if (string.IsNullOrEmpty(accessToken))
            return false;

        // la part de code suivante da,s RunSynchro doit etre la dernière à être exécutée pour le premier demarrage
        if (string.IsNullOrEmpty(synchroClient.FCMToken))
            synchroClient.FCMToken = Preferences.Get("fcmToken", null);

        if (string.IsNullOrEmpty(synchroClient.Platform))
            synchroClient.Platform = DeviceInfo.Current.Platform.ToString();

        // Failures other than network ones are logged with the hunter and device ids and do not
        // fail the sync; network ones go on to HandleHttpErrorsOnSynchro.
        try
        {
            await synchroClient.Run(accessToken, DateTime.Now, true)
                .ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is not HttpRequestException and not TaskCanceledException and not System.Net.WebException)
        {
            var additionalInfo = new Dictionary<string, string>
            {
                { "id_gu", Preferences.Get("id_gu", string.Empty) },
                { "last_reset", Preferences.Get("last_reset", string.Empty) },
                { "deviceid", Preferences.Get("deviceid", string.Empty) }
            };
            logService.TrackError(ex, additionalInfo);
        }

        //Préviens toutes l'app des changements de données dans Sqlite.
        SynchronizationCompleted?.Invoke(this, EventArgs.Empty);

        return true;
    }

    public void StartLoading()
    {
        IsRun = true;
    }
    public void StopLoading()
    {
        IsRun = false;
    }
}
