// J15: synchronisation (enter, timer, upload retry) and the app-update popup.
using DordeVan.Mobile.Maui.Infrastructure;
using SQLite;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Domain;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Presenter.Controls;
using Velveno.Server;
using Xunit;
using Xunit.Abstractions;

namespace Velveno.Hunter.Tests.Jobs;

/// <summary>
/// Each test signs a phone in against the test server and then checks synchronisation results on
/// both sides: the server's in-memory Store and the phone's SQLite database.
/// </summary>
public class SynchroTests : JobTestBase
{
    public SynchroTests(ITestOutputHelper output) : base(output) { }

    /// <summary>
    /// Owner key given to a declaration placed straight into the server Store, so that the next
    /// sync sends it down to the signed-in hunter.
    /// </summary>
    const string Hunter = Login + "-1980-03-15";

    /// <summary>
    /// Resolved again on every access rather than cached in a field.
    /// </summary>
    static SQLiteAsyncConnection Db => Resolver.Resolve<SQLiteAsyncConnection>();

    /// <summary>Signs in and lets the first sync end.</summary>
    new void SignIn()
    {
        base.SignIn();
        // Lets the sync started by sign-in finish, so later LastSync readings start from its
        // recorded time.
        Run("wait 2");
    }

    /// <summary>A take of Canard colvert, shot in the Somme, changed now.</summary>
    static Declaration Take(int quantity) => new()
    {
        Id = Guid.NewGuid(),
        DeclarationDate = DateTime.Now,
        LastUpdate = DateTime.Now.AddSeconds(1),
        SpeciesId = Store.SpeciesId(201),
        HuntingModeId = Store.HuntingModeId(1),
        DepartmentCode = "80",
        Quantity = quantity
    };

    /// <summary>Runs one sync on the UI thread, as the timer does, once no other one is running.</summary>
    async Task<bool> SyncAsync()
    {
        // Cast to the concrete type to read IsRun. A sync started while another is running would
        // not be a clean single run.
        var synchro = (BackgroundSynchro)Resolver.Resolve<ISynchronizationService>();
        // Waits at most 100 × 100 ms = 10 s, then goes ahead even if a run is still busy.
        for (var i = 0; i < 100 && synchro.IsRun; i++)
            await Task.Delay(100);
        var result = await Phone.Ui.InvokeAsync(() => synchro.SynchroAsync(false));
        Run("show");
        return result;
    }

    /// <summary>
    /// Blocks on the async query and reads the first DeviceInformation row. FirstAsync throws if
    /// the table is empty.
    /// </summary>
    static DateTime LastSync() => Db.Table<DeviceInformation>().FirstAsync().Result.LastSynchro;

    bool OnServer(Guid id)
    {
        // The server touches Store from its own threads, so every read and write here takes the
        // same lock.
        lock (Store)
            return Store.Declarations.ContainsKey(id);
    }

    async Task PublishVersionAsync(int build, bool mandatory)
    {
        // A fresh client for each call, disposed when the method returns.
        using var http = new HttpClient { BaseAddress = new Uri(ServerUrl) };
        await new AppVersionClient(new HttpClientProxy(http)).InsertOrUpdate(
            new AppVersionDto { Build = build, IsMandatory = mandatory, Message = null, PublishingDate = DateTime.Now });
    }

    [Fact]
    public async Task ASyncRunMovesDeclarationsBothWaysAndRecordsTheLastSync()
    {
        SignIn();
        var fromPhone = Take(2);
        await Db.InsertAsync(fromPhone);
        var fromOtherPhone = Take(1);
        lock (Store)
        {
            Store.Declarations[fromOtherPhone.Id] = fromOtherPhone;
            // Without an owner entry the declaration would not be tied to this hunter.
            Store.DeclarationOwners[fromOtherPhone.Id] = Hunter;
        }
        var before = LastSync();

        Assert.True(await SyncAsync());

        Assert.True(OnServer(fromPhone.Id));
        Assert.NotNull(await Db.FindAsync<Declaration>(fromOtherPhone.Id));
        // Strictly greater, so a run that left the timestamp unchanged fails the test.
        Assert.True(LastSync() > before);
    }

    [Fact]
    public async Task AnUploadScheduledWhileOfflineReachesTheServerOnceOnline()
    {
        SignIn();
        // Taken offline before the insert, so the upload scheduled next cannot reach the server.
        Run("offline");
        var take = Take(3);
        await Db.InsertAsync(take);
        try
        {
            // What the declaration page does once the take is stored.
            await Phone.Ui.InvokeAsync(() => Resolver.Resolve<DeclarationService>().Synchronize(take));
            Run("wait 2");
            // Checked before going back online, to show the send was held back rather than made at
            // once.
            Assert.False(OnServer(take.Id));
        }
        finally
        {
            // Well before the sync timer's first tick (10 s): the retry task sends it. (The
            // host's network switch outlives the phone, so it is put back on whatever happens.)
            Run("online", "wait 4");
        }
        Assert.True(OnServer(take.Id));
    }

    [Fact]
    public async Task ASyncWithTheServerDownFails()
    {
        SignIn();
        var before = LastSync();
        // Stopped after sign-in, so the first sync has already succeeded and set LastSync.
        await StopServerAsync();

        Assert.False(await SyncAsync());
        // A failed run must not record a new sync time.
        Assert.Equal(before, LastSync());
    }

    [Fact]
    public void TheSyncTimerStartsAgainOnceBackOnline()
    {
        SignIn();
        Run("offline", "wait 1", "online");
        var before = LastSync();

        // Twelve seconds covers the timer's 10 s tick, so the new LastSync comes from the timer
        // alone.
        Run("wait 12");

        Assert.True(LastSync() > before);
    }

    [Fact]
    public async Task AStoredNewerMandatoryVersionStopsTheRunAndIsReportedByAppVersionDomain()
    {
        SignIn();
        await PublishVersionAsync(126140, true);
        var take = Take(1);
        await Db.InsertAsync(take);
        var before = LastSync();

        // The result is not checked. The assertions below show the run stopped before uploading or
        // recording a sync.
        await SyncAsync();

        Assert.False(OnServer(take.Id));
        Assert.Equal(before, LastSync());
        var info = await Resolver.Resolve<AppVersionDomain>().CheckAppVersion();
        Assert.True(info.Available && info.IsMandatory);
        // The popup has no continue and stays on a tap outside.
        var popup = Assert.IsType<CustomPopupPage>(Assert.Single(Phone.Popups));
        // No left-button text means the mandatory popup offers no way to continue.
        Assert.Null(popup.ViewModel.LeftyButtonText);
        Run("dismiss");
        Assert.Single(Phone.Popups);
    }

    [Fact]
    public async Task TheOptionalUpdatePopupClosesOnContinue()
    {
        SignIn();
        await PublishVersionAsync(126130, false);

        Assert.True(await SyncAsync());
        Assert.IsType<CustomPopupPage>(Assert.Single(Phone.Popups));

        // Taps by the localised resource text, so the test follows whatever the button currently
        // reads.
        Run($"tap {Presenter.Strings.update_popup_button_continue}");
        Assert.Empty(Phone.Popups);
        // Closing the optional popup leaves the user on the home page.
        Assert.IsType<HomePage>(Phone.CurrentPage);
    }
}
