/*
 * Adapts the app's resource-based IStringLocalizer for AppRes to the ILocalizer interface, passing
 * lookups, with optional format arguments, and full string listings straight through.
 */
using BrilaTix.Services;
using DogTracks.Resources.Localization;
using Microsoft.Extensions.Localization;

namespace DogTracks.Services;

class Localizer : ILocalizer
{
    private readonly IStringLocalizer<AppRes> _localizer;

    public Localizer(IStringLocalizer<AppRes> localizer)
    {
        _localizer = localizer;
    }
    
    public LocalizedString GetString(string name, params object[] arguments)
    {
        return _localizer.GetString(name, arguments);
    }

    public IEnumerable<LocalizedString> GetAllStrings()
    {
        return _localizer.GetAllStrings();
    }
}
