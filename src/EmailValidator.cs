/*
 * Trims an email and returns false with a Spanish message for the first rule it breaks: empty, has
 * a space, has a comma, or fails the pattern.
 */
using System.Text.RegularExpressions;

public static class EmailValidator
{
    private static readonly Regex StrictRegex =
        new Regex(@"^[a-zA-Z0-9_.+-]+@[a-zA-Z0-9-]+\.[a-zA-Z0-9-.]+$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

    public static bool IsValidStrict(string email, out string errorMessage)
    {
        email = email.Trim();
        errorMessage = "";

        if (string.IsNullOrEmpty(email))
        {
            errorMessage = "El correo está vacío.";
            return false;
        }
        if (email.Contains(" "))
        {
            errorMessage = "El correo no puede contener espacios.";
            return false;
        }
        if (email.Contains(","))
        {
            errorMessage = "El correo no puede contener comas.";
            return false;
        }
        if (!StrictRegex.IsMatch(email))
        {
            errorMessage = "El formato del correo no es válido.";
            return false;
        }

        return true;
    }
}
