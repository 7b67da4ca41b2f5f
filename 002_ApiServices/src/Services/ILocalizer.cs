/*
 * Looks up localized strings by name, with format arguments, or all at once.
 */
using Microsoft.Extensions.Localization;

namespace BrilaTix.Services;

public interface ILocalizer
{
    LocalizedString GetString(string name, params object[] arguments);
    IEnumerable<LocalizedString> GetAllStrings();
}
