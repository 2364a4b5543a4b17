/*
 * Loads the current season's species quotas and splits them into a national list (quotas with no
 * department code) and a departmental list, then shows one of them in Species. Two commands switch
 * between the views, and SwitchQuotasFilter keeps the IsNational and IsDepartment flags in step.
 * The departmental view is filtered by the department picked through SelectedDepartement, whose
 * code is stored in Preferences so later switches can pick it again. InitAsync must run before the
 * switch commands, since it fills both lists and the department picker. A synchronization event
 * keeps the shown update date current while RegisterEvent is in effect.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Services;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Helpers;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Models;
using Velveno.Hunter.Presenter;
using Velveno.Hunter.Presenter.Base;
using Velveno.Hunter.Repositories;
using Velveno.Hunter.Services.Business;

namespace Velveno.Hunter.Viewmodels;

public partial class QuotasViewModel : HunterBackViewModelBase
{
    #region Properties

    [ObservableProperty]
    private ObservableCollection<SpeciesQuotasData> species;

    public IAsyncRelayCommand QuotasHelpPageCommand => GetSafeCommand(QuotasHelpPageAsync);

    private readonly ISynchronizationService backgroundSynchro;
    private readonly ISynchroClient synchroClient;

    /// <summary>
    /// The starting value is National, because it is the enum's zero value and a fresh instance's
    /// switchState field holds it.
    /// </summary>
    private enum QuotasSwitchState
    {
        National,
        Department
    };

    private ObservableCollection<SpeciesQuotasData> nationalSpecies;

    private ObservableCollection<SpeciesQuotasData> departmentalSpecies;

    [ObservableProperty]
    private DateTime updateDate;

    [ObservableProperty]
    private bool isUpdateDateVisible;

    [ObservableProperty]
    private bool areDepartmentalQuotasVisible;

    [ObservableProperty]
    private ObservableCollection<DepartmentData> departments;

    private DepartmentData selectedDepartment;

    [ObservableProperty]
    private string displayedDepartment;

    [ObservableProperty]
    private bool isDepPickerFocus;

    [ObservableProperty]
    private bool isNational = true;

    [ObservableProperty]
    private bool isDepartment;

    [ObservableProperty]
    private bool isSpeciesListVisible = true;
    /// <summary>
    /// Records which view is active, so the switch commands can ignore a press on the view that is
    /// already shown.
    /// </summary>
    private QuotasSwitchState switchState;

    /// <summary>
    /// Each read of these properties builds a new RelayCommand instance.
    /// </summary>
    public RelayCommand NationalQuotasCommand => new RelayCommand(NationalQuotas);
    public RelayCommand DepartmentQuotasCommand => new RelayCommand(DepartmentQuotas);

    private readonly QuotaRepository quotaRepository;
    private readonly SpeciesRepository speciesRepository;
    private readonly QuotaService quotaService;

    public DepartmentData SelectedDepartement
    {
        get { return selectedDepartment; }
        set
        {
            SetProperty(ref selectedDepartment, value);
            // A null value only clears the field, and Species and the label keep their previous
            // contents.
            if (value != null)
            {
                DisplayedDepartment = value.FullName;
                Preferences.Set("last_departmental_quota_overlooked", selectedDepartment.Code);
                DisplayDepartmentalQuotas();
                UpdateIsSpeciesListVisible();
            }
        }
    }

    private readonly DeviceRepository deviceRepository;
    private readonly ReferencialRepository departementRepository;

    #endregion

    public QuotasViewModel(DeviceRepository deviceRepository, INavigationService navigationService) : base(navigationService)
    {
        this.deviceRepository = deviceRepository;
    }

    public QuotasViewModel(ISynchronizationService backgroundSynchro, QuotaService quotaService, INavigationService navigationService, ISynchroClient synchroClient, DeviceRepository deviceRepository, SpeciesRepository speciesRepository, ReferencialRepository departementRepository) : base(navigationService)
    {
        this.backgroundSynchro = backgroundSynchro;
        this.synchroClient = synchroClient;
        this.quotaService = quotaService;

        departmentalSpecies = new ObservableCollection<SpeciesQuotasData>();
        nationalSpecies = new ObservableCollection<SpeciesQuotasData>();
        this.deviceRepository = deviceRepository;
        this.speciesRepository = speciesRepository;
        this.departementRepository = departementRepository;
    }

    public override async Task InitAsync()
    {
        // When the service returns null, both lists keep the empty collections created in the
        // constructor.
        List<SpeciesQuotasData> speciesQuotas = await quotaService.GetSpeciesQuotaForCurrentSeason(CollectivePin.None);
        if (speciesQuotas != null)
        {
            nationalSpecies = speciesQuotas.Where(quota => string.IsNullOrEmpty(quota.DepartmentCode)).ToObservable();
            departmentalSpecies = speciesQuotas.Where(quota => !string.IsNullOrEmpty(quota.DepartmentCode)).ToObservable();
        }

        DeviceInformation deviceInformation = await deviceRepository.GetDeviceInformation(synchroClient.DeviceId);

        if (deviceInformation is not null)
        {
            UpdateLastSynchroLabel(deviceInformation.LastSynchro);
        }

        // On a fresh instance switchState is already National, so this call returns false and
        // changes nothing. The flags already match through their initializers.
        SwitchQuotasFilter(QuotasSwitchState.National);

        List<Department> departements = await departementRepository.GetDepartements(true);

        // Each entry is labelled as code plus name, for example code "01" and name "Ain" give "01
        // - Ain".
        Departments = departements.Select(d => new DepartmentData
        {
            Code = d.Code,
            FullName = d.Code + " - " + d.Name,
        }).ToObservable();
        // Set after the departments: a picker keeps its selected index over a new item list, and
        // selecting the remembered department again shows its list when the page comes back.
        Species = nationalSpecies;

        // This is true only if at least one quota carries a department code and the department
        // list is not empty. A null quota result gives false.
        AreDepartmentalQuotasVisible = (speciesQuotas?.Any(q => !string.IsNullOrEmpty(q.DepartmentCode)) ?? false) && Departments.Count > 0;
    }

    /// <summary>
    /// Each call adds another handler, so it needs a matching UnRegisterEvent, or the label is
    /// updated once per registration.
    /// </summary>
    public override void RegisterEvent()
    {
        backgroundSynchro.SynchronizationCompleted += OnSynchronizationCompleted;
    }

    public override void UnRegisterEvent()
    {
        backgroundSynchro.SynchronizationCompleted -= OnSynchronizationCompleted;
    }

    private void OnSynchronizationCompleted(object sender, EventArgs e)
    {
        // The event carries no time, so the local time at which the handler runs is shown.
        UpdateLastSynchroLabel(DateTime.Now);
    }

    private void DisplayDepartmentalQuotas()
    {
        // Codes are matched exactly, and a new collection is built on every selection.
        Species = departmentalSpecies.Where(ds => ds.DepartmentCode == selectedDepartment.Code).ToObservable();
    }

    private Task QuotasHelpPageAsync()
    {
        return navigationService.NavigateToAsync<QuotasHelpPage>(true);
    }

    private void NationalQuotas()
    {
        // A press while the national view is already active returns here, which leaves Species and
        // the picker focus unchanged.
        if (!SwitchQuotasFilter(QuotasSwitchState.National))
            return;

        UpdateIsSpeciesListVisible();
        Species = nationalSpecies;
        IsDepPickerFocus = false;
    }

    private void DepartmentQuotas()
    {
        if (!SwitchQuotasFilter(QuotasSwitchState.Department))
            return;

        UpdateIsSpeciesListVisible();

        // The code comes from the key written by the SelectedDepartement setter. With no stored
        // code, the picker is focused and the list stays hidden, because no department is selected
        // yet.
        string departmentCode = Preferences.Get("last_departmental_quota_overlooked", string.Empty);
        if (string.IsNullOrEmpty(departmentCode))
        {
            IsDepPickerFocus = true;
            return;
        }

        // A stored code that is missing from Departments gives null here. The setter then skips
        // the filtering step, and the label becomes null.
        SelectedDepartement = Departments.FirstOrDefault(d => d.Code == departmentCode);
        DisplayedDepartment = selectedDepartment?.FullName;
    }

    private void UpdateIsSpeciesListVisible()
    {
        // For example, in the departmental view with no department picked, this gives false, and
        // the list is hidden until a selection is made.
        IsSpeciesListVisible = IsNational || (IsDepartment && SelectedDepartement != null);
    }

    private bool SwitchQuotasFilter(QuotasSwitchState switchState)
    {
        // Returning false tells the callers that nothing changed, so they skip refreshing the
        // list.
        if (this.switchState == switchState)
            return false;

        switch (switchState)
        {
            case QuotasSwitchState.National:
                IsNational = true;
                IsDepartment = false;
                break;
            case QuotasSwitchState.Department:
                IsNational = false;
                IsDepartment = true;
                break;
            default:
                // Any value outside the two declared states leaves the flags and the state as they
                // were.
                return false;
        }

        this.switchState = switchState;
        return true;
    }

    public void UpdateLastSynchroLabel(DateTime lastSynchro)
    {
        UpdateDate = lastSynchro;
        // The label stays hidden until the first date is known, either from the device record or
        // from a completed synchronization. After that it stays visible.
        if (!IsUpdateDateVisible)
        {
            IsUpdateDateVisible = true;
        }
    }
}
