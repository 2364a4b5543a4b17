/*
 * Supplies phone country choices and checks phone numbers with the libphonenumber port.
 * GetPhoneCountries builds, on a thread-pool task, one entry per supported region that pairs the
 * region code with its dialing prefix. PhoneNumberIsNotValid judges a number against the region it
 * resolves to.
 */
using PhoneNumbers;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace Velveno.Hunter.Domain;

/// <summary>
/// Value holds the dialing prefix, such as +33, and Text holds the displayed label, such as FR +33.
/// </summary>
public class CountryPhone
{
    public string Value { get; set; }
    public string Text { get; set; }
}

public class PhoneDomain
{
    public Task<ObservableCollection<CountryPhone>> GetPhoneCountries() =>
        Task.Run(() =>
        {
            var phoneUtil = PhoneNumberUtil.GetInstance();
            var regions = new ObservableCollection<CountryPhone>();

            // get all region codes from SupportedRegions
            var regionCodes = phoneUtil.GetSupportedRegions();

            // use PhoneNumberUtil.getCountryCodeForRegion to get phone code for every region
            foreach (var regionCode in regionCodes)
            {
                var countryCode = phoneUtil.GetCountryCodeForRegion(regionCode);

                regions.Add(new CountryPhone
                {
                    Value = $"+{countryCode}",
                    Text = $"{regionCode} +{countryCode}"
                });
            }

            return regions;
        });

    public bool PhoneNumberIsNotValid(string phoneNumber)
    {
        try
        {
            var phoneUtil = PhoneNumberUtil.GetInstance();
            // With an empty default region, only numbers in international form with a leading plus
            // can be parsed; any other input throws and counts as invalid.
            var parsedNumber = phoneUtil.Parse(phoneNumber, "");

            var regionCode = phoneUtil.GetRegionCodeForNumber(parsedNumber);
            // True when the number is invalid or cannot be parsed.
            return !phoneUtil.IsValidNumberForRegion(parsedNumber, regionCode);
        }
        catch (NumberParseException)
        {
            return true;
        }
    }
}
