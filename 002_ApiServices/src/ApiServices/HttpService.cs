/*
 * Sends JSON, multipart and GET requests to the app API under the configured base URL, with the
 * user's bearer token, and returns a tuple holding either the deserialized response or an error
 * object. The public overloads pass into private versions that carry two retry flags. A 403 makes
 * the client refresh the subscription and a 401 makes it refresh the tokens, and each call retries
 * the request at most once per kind. Failures become flags on the error object: InternalError,
 * RedirectToPurchase or SignedOut. The access and refresh tokens live on the user view model,
 * which PostRefreshTokens updates and each request attempt reads again.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BrilaTix.ApiServices.Models.Response;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;

namespace BrilaTix.ApiServices;

public class HttpService : IHttpService
{
    /// <summary>
    /// Static and public, so one client and its default headers are shared by every HttpService
    /// instance and by any code that reaches this field.
    /// </summary>
    public static System.Net.Http.HttpClient HttpClient = new ();
    private readonly Shared.IUserViewModel _userViewModel;
    private readonly Services.SubscriptionService _subscriptionService;

    /// <summary>
    /// Worked out again on each access, so a change to SettingsHelper.BaseUrl affects the next
    /// request. Paths are joined with no slash handling, so "Account/X" becomes base +
    /// "api/app/Account/X".
    /// </summary>
    private string BaseUrl => Helpers.SettingsHelper.BaseUrl + "api/app/";

    public HttpService(Shared.IUserViewModel userViewModel, Services.SubscriptionService subscriptionService)
    {
        _userViewModel = userViewModel;
        _subscriptionService = subscriptionService;
    }
    
    /// <summary>
    /// Drops the error object, so on any failure the caller only gets default (null) for TResponse.
    /// </summary>
    public async Task<TResponse> Get<TResponse>(string path) where TResponse: ApiServices.Models.Response.Response
    {
        var (data, _) = await Get<TResponse, ErrorBaseResponse>(path);
        return data;
    }

    public async Task<(TResponse, TErrorResponse)> Get<TResponse, TErrorResponse>(string path) where TResponse : 
        Models.Response.Response where TErrorResponse : ErrorBaseResponse, new()
    {
        // Both flags start false, so the subscription refresh and the token refresh are each
        // available once for this call.
        return await Get<TResponse, TErrorResponse>(path, false, false);
    }
    
    public async Task<(TResponse data, TErrorResponse errorData)> Post<TResponse, TErrorResponse>(string path) where TResponse: 
        Models.Response.Response where TErrorResponse : ErrorBaseResponse, new()
    {
        // A null body means the private Post sends the request with no content.
        return await Post<TResponse, TErrorResponse>(path, null);
    }
    
    public async Task<TResponse> Post<TResponse>(string path, object data) where TResponse: 
        Models.Response.Response
    {
        var (response, _) = await Post<TResponse, ErrorBaseResponse>(path, data);
        return response;
    }
    
    public async Task<(TResponse response, TErrorResponse errorResponse)> Post<TResponse, TErrorResponse>(string path, object data) where TResponse: 
        Models.Response.Response where TErrorResponse : ErrorBaseResponse, new()
    {
        return await Post<TResponse, TErrorResponse>(path, data, false, false);
    }

    public async Task<(TResponse response, TErrorResponse errorResponse)> PostMultipartForm<TResponse, TErrorResponse>(
        string path, MultipartFormDataContent data) where TResponse: 
        Models.Response.Response where TErrorResponse : ErrorBaseResponse, new()
    {
        // Both retry flags start false, as in the other public entry points.
        return await PostMultipartForm<TResponse, TErrorResponse>(path, data, false, false);
    }

    private async Task<(TResponse, TErrorResponse)> PostMultipartForm<TResponse, TErrorResponse>(string path, MultipartFormDataContent data,
        bool refreshed, bool subscriptionRefreshed) where TResponse : 
        Models.Response.Response where TErrorResponse : ErrorBaseResponse, new()
    {
        // Any network state other than full or constrained internet returns an internal error
        // without sending anything.
        if (Connectivity.Current.NetworkAccess is not NetworkAccess.Internet and not NetworkAccess.ConstrainedInternet)
        {
            return (default, new TErrorResponse {InternalError = true});
        }
        
        try
        {
            // The token is read at send time, so a retry after RefreshTokens carries the new
            // access token.
            var response = await HttpClient.SendAsync(new HttpRequestMessage(HttpMethod.Post, BaseUrl + path)
                { Content = data, Headers = { Authorization = new AuthenticationHeaderValue("Bearer", _userViewModel.AccessToken) } });
            var responseData = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                // 403 is checked before 401. If the retry after a subscription refresh gets a 401,
                // refreshed is still false, so a token refresh and a second retry follow. A third
                // failure falls through to the checks below.
                if (response.StatusCode == System.Net.HttpStatusCode.Forbidden && !subscriptionRefreshed)
                {
                    return await RefreshSubscription<TResponse, TErrorResponse>(() =>
                        PostMultipartForm<TResponse, TErrorResponse>(path, data, refreshed, true));
                }

                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !refreshed)
                {
                    return await RefreshTokens<TResponse, TErrorResponse>(() =>
                        PostMultipartForm<TResponse, TErrorResponse>(path, data, true,
                            subscriptionRefreshed));
                }

                // For 5xx responses the body is not parsed; only the status code is kept.
                if ((int)response.StatusCode >= 500)
                {
                    return (default, new TErrorResponse
                        {InternalError = true, StatusCode = response.StatusCode});
                }

                var errorResponse = ParseErrorResponse<TErrorResponse>(responseData, response);
                return (default, errorResponse);
            }

            // On success the error part is default, so callers tell the outcomes apart by which
            // element is non-null. An empty body can still give a null TResponse.
            return (JsonConvert.DeserializeObject<TResponse>(responseData), default);
        }
        catch (Exception)
        {
            // Catches transport failures and JSON errors in the success body, both reported as
            // InternalError with no status code.
            return (default, new TErrorResponse {InternalError = true});
        }
    }
    
    private async Task<(TResponse, TErrorResponse)> Post<TResponse, TErrorResponse>(string path, object data,
        bool refreshed, bool subscriptionRefreshed) where TResponse : Models.Response.Response
        where TErrorResponse : ErrorBaseResponse, new()
    {
        if (Connectivity.Current.NetworkAccess is not NetworkAccess.Internet and not NetworkAccess.ConstrainedInternet)
        {
            return (default, new TErrorResponse {InternalError = true});
        }
        
        // Stays null when there is no data, so the POST goes out with no body.
        StringContent content = null;
        if (data != null)
        {
            content = new StringContent(JsonConvert.SerializeObject(data), System.Text.Encoding.UTF8,
                "application/json");
        }
        try
        {
            // The same serialized content is built once per attempt and reused only for this send.
            // A retry calls this method again and creates a new StringContent.
            var response = await HttpClient.SendAsync(new HttpRequestMessage(HttpMethod.Post, BaseUrl + path)
                { Content = content, Headers = { Authorization = new AuthenticationHeaderValue("Bearer", _userViewModel.AccessToken) } });
            var responseData = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                if (response.StatusCode == System.Net.HttpStatusCode.Forbidden && !subscriptionRefreshed)
                {
                    return await RefreshSubscription<TResponse, TErrorResponse>(() =>
                        Post<TResponse, TErrorResponse>(path, data, refreshed, true));
                }

                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !refreshed)
                {
                    return await RefreshTokens<TResponse, TErrorResponse>(() =>
                        Post<TResponse, TErrorResponse>(path, data, true,
                            subscriptionRefreshed));
                }

                if ((int)response.StatusCode >= 500)
                {
                    return (default, new TErrorResponse
                        {InternalError = true, StatusCode = response.StatusCode});
                }

                var errorResponse = ParseErrorResponse<TErrorResponse>(responseData, response);
                return (default, errorResponse);
            }

            return (JsonConvert.DeserializeObject<TResponse>(responseData), default);
        }
        catch (Exception)
        {
            return (default, new TErrorResponse {InternalError = true});
        }
    }

    /// <summary>
    /// Unlike the two POST paths there is no connectivity check here. An offline request fails
    /// inside SendAsync and ends in the catch below.
    /// </summary>
    private async Task<(TResponse, TErrorResponse)> Get<TResponse, TErrorResponse>(string path, 
        bool refreshed, bool subscriptionRefreshed) where TResponse : Models.Response.Response 
        where TErrorResponse : ErrorBaseResponse, new()
    {
        try
        {
            var response = await HttpClient.SendAsync(new HttpRequestMessage(HttpMethod.Get, BaseUrl + path)
                { Headers = { Authorization = new AuthenticationHeaderValue("Bearer", _userViewModel.AccessToken) } });
            var responseData = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                if (response.StatusCode == System.Net.HttpStatusCode.Forbidden && !subscriptionRefreshed)
                {
                    return await RefreshSubscription<TResponse, TErrorResponse>(() =>
                        Get<TResponse, TErrorResponse>(path, refreshed, true));
                }

                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !refreshed)
                {
                    // The retry passes refreshed as true, so a second 401 is turned into an error
                    // response instead of another refresh.
                    return await RefreshTokens<TResponse, TErrorResponse>(() =>
                        Get<TResponse, TErrorResponse>(path, true, subscriptionRefreshed));
                }

                if ((int)response.StatusCode >= 500)
                {
                    return (default, new TErrorResponse
                        {InternalError = true, StatusCode = response.StatusCode});
                }

                var errorResponse = ParseErrorResponse<TErrorResponse>(responseData, response);
                return (default, errorResponse);
            }

            return (JsonConvert.DeserializeObject<TResponse>(responseData), default);
        }
        catch (Exception)
        {
            return (default, new TErrorResponse {InternalError = true});
        }
    }

    private async Task<(TResponse, TErrorResponse)> RefreshSubscription<TResponse, TErrorResponse>(Func<Task<(TResponse, TErrorResponse)>> method) where TResponse : Models.Response.Response where TErrorResponse : ErrorBaseResponse, new()
    {
        // On failure the caller gets RedirectToPurchase instead of the original 403 details.
        if (await PostRefreshSubscription())
        {
            return await method();
        }

        return (default, new TErrorResponse {RedirectToPurchase = true});
    }

    public async Task<bool> PostRefreshSubscription()
    {
        // The store lookup runs before the sign-in check, so it happens even for signed-out users.
        // A missing token ends the refresh with false.
        var (token, productId) = await _subscriptionService.GetActiveSubscriptions();
        if (!_userViewModel.SignedIn || string.IsNullOrEmpty(token))
        {
            return false;
        }

        // Any platform that is not Android is reported as iOS.
        var type =  DeviceInfo.Current.Platform == DevicePlatform.Android ? BrilaTix.Models.PurchaseType.Android :
            BrilaTix.Models.PurchaseType.Ios;

        // Sets the default header on the shared static client, so later PostAsync calls made
        // through it, including PostRefreshTokens, carry this access token.
        HttpClient.DefaultRequestHeaders.Authorization =
            new AuthenticationHeaderValue("Bearer", _userViewModel.AccessToken);
        var content = new StringContent(JsonConvert.SerializeObject(new ApiServices.Models.Request.RefreshSubscriptionRequest
        {
            Token = token,
            ProductId = productId,
            Type = type
        }),
            System.Text.Encoding.UTF8,
            "application/json");
        System.Net.Http.HttpResponseMessage response;
        try
        {
            // Only the send is guarded. Errors while reading or deserializing the body below are
            // not caught here and reach the caller of this method.
            response = await HttpClient.PostAsync(BaseUrl + "Account/RefreshSubscription", content);
        }
        catch (Exception)
        {
            return false;
        }
            
        var responseData = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
        {
            return false;
        }

        var resp = JsonConvert.DeserializeObject<SubscriptionInformationResponse>(responseData);
        // The server must confirm a valid subscription. A null or false result is treated like a
        // failed call.
        if (resp == null || !resp.ValidSubscription)
        {
            return false;
        }
            
        // The result of the token refresh is ignored, so this returns true even when the token
        // refresh fails.
        await PostRefreshTokens();
            
        return true;
    }
    
    /// <summary>
    /// Wraps a retry after a token refresh. If the refresh fails, the user is signed out and the
    /// caller gets SignedOut.
    /// </summary>
    private async Task<(TResponse, TErrorResponse)> RefreshTokens<TResponse, TErrorResponse>(Func<Task<(TResponse, TErrorResponse)>> method) where TResponse : Models.Response.Response where TErrorResponse : ErrorBaseResponse, new()
    {
        if (await PostRefreshTokens())
        {
            return await method();
        }

        // Set user to signed out
        _userViewModel.SignOut();
        
        return (default, new TErrorResponse {SignedOut = true});
    }
    
    public async Task<bool> PostRefreshTokens()
    {
        // Both tokens are needed, so a user who never signed in fails here without any network
        // call.
        if (string.IsNullOrEmpty(_userViewModel.AccessToken) || string.IsNullOrEmpty(_userViewModel.RefreshToken))
        {
            return false;
        }

        // Sends the current, possibly expired, access token together with the refresh token and
        // the device name.
        var content = new StringContent(JsonConvert.SerializeObject(new ApiServices.Models.Request.RefreshTokenRequest
                {
                    Token = _userViewModel.AccessToken,
                    RefreshToken = _userViewModel.RefreshToken,
                    Device = DeviceInfo.Name
                }),
            System.Text.Encoding.UTF8,
            "application/json");
        System.Net.Http.HttpResponseMessage response;
        try
        {
            // PostAsync sets no per-request Authorization header, so any default header on the
            // shared client goes with it.
            response = await HttpClient.PostAsync(BaseUrl + "Account/RefreshToken", content);
        }
        catch (Exception)
        {
            return false;
        }
            
        var responseData = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
        {
            return false;
        }

        // A body that deserializes to null counts as failure and leaves the stored tokens
        // unchanged.
        var resp = JsonConvert.DeserializeObject<SignInResponse>(responseData);
        if (resp == null)
        {
            return false;
        }

        // Both tokens are replaced together. Every later request, including the pending retry,
        // reads them from the view model.
        _userViewModel.AccessToken = resp.Token;
        _userViewModel.RefreshToken = resp.RefreshToken;
            
        return true;
    }
    
    /// <summary>
    /// Turns a 4xx body into TErrorResponse. An empty body, or JSON that deserializes to null,
    /// gives an empty instance. A body that is not valid JSON also gives an empty instance instead
    /// of throwing.
    /// </summary>
    private static TErrorResponse ParseErrorResponse<TErrorResponse>(string responseData, System.Net.Http.HttpResponseMessage response) where TErrorResponse : ErrorBaseResponse, new()
    {
        TErrorResponse errorResponse;
        try
        {
            errorResponse = JsonConvert.DeserializeObject<TErrorResponse>(responseData) ?? new TErrorResponse();
        }
        catch (Exception)
        {
            errorResponse = new TErrorResponse();
        }
                
        // The HTTP status is always set and overwrites any StatusCode value that came from the
        // body.
        errorResponse.StatusCode = response.StatusCode;
        return errorResponse;
    }
}
