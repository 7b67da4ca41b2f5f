/*
 * Plain data holder pairing a name with a culture string.
 */
namespace BrilaTix.Models;
public class CountryModel
{
    public string Name { get; set; }
    public string Culture { get; set; }
}
