/*
 * Carries history filter selections as plain settable properties, with no validation: a species
 * and its id, a department, a DpmItem, and a validated-date range.
 */
using System;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Models;

namespace Velveno.Hunter.Presenter;

public class HistoryFilterPageParameters
{
    public Species SelectedSpecies { get; set; }

    public Guid SpeciesId { get; set; }

    public DepartmentData SelectedDepartement { get; set; }

    public DpmItem SelectedDpm { get; set; }

    /// <summary>
    /// Both date bounds are nullable, so either end of the range can be left unset.
    /// </summary>
    public DateTime? ValidatedDateFrom { get; set; }

    public DateTime? ValidatedDateTo { get; set; }
}
