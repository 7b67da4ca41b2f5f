/*
 * Wraps the user search API and returns the results as a list with an error flag; on failure the
 * list is empty and the flag is true.
 */
using BrilaTix.ApiServices;
using BrilaTix.ApiServices.Models.Response;

namespace BrilaTix.Services;

public class SearchService
{
    private readonly SearchApiService _searchApiService;

    public SearchService(SearchApiService searchApiService)
    {
        _searchApiService = searchApiService;
    }

    /// <summary>
    /// skip and take page the results, by default the first ten, and are passed to the API
    /// unchanged.
    /// </summary>
    public async Task<(List<UserResponse> users, bool error)> Search(string q, int skip = 0, int take = 10)
    {
        var (users, error) = await _searchApiService.Search(q, skip, take);
        if (error == null)
        {
            return (users.ToList(), false);
        }
        
        return (new List<UserResponse>(), true);
    }
}
