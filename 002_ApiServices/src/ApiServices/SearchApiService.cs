/*
 * Runs a user search against the "Search" route and returns the matching users together with any
 * error response.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrilaTix.ApiServices.Models.Response;

namespace BrilaTix.ApiServices
{
    public class SearchApiService
    {
        private readonly IHttpService _httpService;
        private const string Path = "Search";

        public SearchApiService(IHttpService httpService)
        {
            _httpService = httpService;
        }

        public async Task<(IEnumerable<UserResponse>, GenericErrorResponse)> Search(string q, int skip = 0,
            int take = 10)
        {
            // The query text is escaped, so characters such as spaces or "&" in q cannot split the
            // query string. With the defaults, the URL ends in skip=0&take=10.
            var response =
                await _httpService.Post<CollectionResponse<UserResponse>, GenericErrorResponse>(
                    $"{Path}/Search?q={Uri.EscapeDataString(q)}&skip={skip}&take={take}");
            // The collection response is handed back as an IEnumerable, paired with the error
            // response unchanged.
            return (response.Item1, response.Item2);
        }
    }
}
