/*
 * Builds a country list with one entry per region found among the .NET specific cultures. The five
 * listed countries come first, in list order, and all other countries follow sorted by English
 * name.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using BrilaTix.Models;

namespace BrilaTix.Services
{
    public class CountryService
    {
        public IEnumerable<CountryModel> GetCountries()
        {
            var topCountries = new List<string>() { "SE", "NO", "US", "GB", "DE" };

            var result = new List<CountryModel>();

            foreach (var culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                var region = new RegionInfo(culture.Name);

                // Several cultures share one region, for example en-US and es-US both give US, so
                // regions already added are skipped with a case-insensitive match.
                if(!result.Any(x=> x.Culture.Equals(region.Name, System.StringComparison.InvariantCultureIgnoreCase)))
                {
                    var item = new CountryModel
                    {
                        Name = region.EnglishName,
                        Culture = region.Name,
                    };

                    result.Add(item);
                }                
            }

            // Countries not in topCountries get a rank of 1000, which puts them after indexes 0 to
            // 4. For example, NO ranks 1 and sorts before US at 2.
            return result
                .OrderBy(x=> topCountries.IndexOf(x.Culture) == -1 ? 1000 : topCountries.IndexOf(x.Culture))
                .ThenBy(x=> x.Name);
          }
    }
}
