/*
 * Checks raw text inputs, and each method returns true when the input is rejected. Login, password
 * and SMS code must be all digits and at least 14, 6 and 4 characters long.
 */
using System.Globalization;

namespace Velveno.Hunter.Domain;

public static class ValidationHelper
{
    public static bool LoginIsNotValid(string login)
    {
        if (login.Length >= 14)
            return !login.All(char.IsDigit);

        return true;
    }

    /// <summary>
    /// Accepts only the exact dd/MM/yyyy form, for example "05/03/1990". When the text is rejected,
    /// dateBirthDay holds the default DateTime.
    /// </summary>
    public static bool DateTimeIsNotValid(string birthDay, out DateTime dateBirthDay)
    {
        return !DateTime.TryParseExact(birthDay, "dd/MM/yyyy", new CultureInfo("fr-FR"), DateTimeStyles.None, out dateBirthDay);
    }

    public static bool PasswordIsNotValid(string password)
    {
        if (password.Length >= 6)
            return !password.All(char.IsDigit);

        return true;
    }

    public static bool SmsNotValid(string smsCode)
    {
        if (smsCode.Length >= 4)
            return !smsCode.All(char.IsDigit);

        return true;
    }

    /// <summary>
    /// Accepts one or two digits with a value other than zero. For example, "7" and "05" pass,
    /// while "", "0", "00" and "100" fail.
    /// </summary>
    public static bool QuantityIsNotValid(string quantity)
    {
        if (quantity.Length <= 2)
            if (quantity.All(char.IsDigit))
                return quantity.Length == 0 || int.Parse(quantity) == 0;

        return true;

    }
}
