/*
 * Checks a password against one regular expression that, among its conditions, requires at least
 * eight characters.
 */
using System.Text.RegularExpressions;

namespace DogTracks.Helper;

public class AccountHelper
{
    public static bool IsValidPassword(string password)
    {
        const string pattern = @"^(?=.*(.)(?!\1))(?!.*^(.)\2{7,}).{8,}$";

        return Regex.IsMatch(password, pattern);
    }
}
