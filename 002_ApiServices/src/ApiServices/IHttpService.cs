/*
 * Contract for calling the web API by relative path and reading typed responses. The two-type
 * overloads return a pair of success body and error body. The error type is chosen by the caller
 * and needs a parameterless constructor. PostMultipartForm sends form content, and the two refresh
 * calls report their outcome as a bool.
 */
using BrilaTix.ApiServices.Models.Response;

namespace BrilaTix.ApiServices;

public interface IHttpService
{
    Task<TResponse> Get<TResponse>(string path) where TResponse : Response;

    Task<(TResponse, TErrorResponse)> Get<TResponse, TErrorResponse>(string path)
        where TResponse : Response where TErrorResponse : ErrorBaseResponse, new();

    Task<(TResponse data, TErrorResponse errorData)> Post<TResponse, TErrorResponse>(string path)
        where TResponse : Response where TErrorResponse : ErrorBaseResponse, new();

    Task<TResponse> Post<TResponse>(string path, object data) where TResponse : Response;

    Task<(TResponse response, TErrorResponse errorResponse)> Post<TResponse, TErrorResponse>(string path, object obj)
        where TResponse : Response where TErrorResponse : ErrorBaseResponse, new();

    Task<(TResponse response, TErrorResponse errorResponse)> PostMultipartForm<TResponse, TErrorResponse>(string path,
        MultipartFormDataContent data) where TResponse : Response where TErrorResponse : ErrorBaseResponse, new();

    Task<bool> PostRefreshSubscription();

    Task<bool> PostRefreshTokens();
}
