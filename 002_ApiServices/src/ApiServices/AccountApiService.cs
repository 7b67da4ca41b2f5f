/*
 * Wraps the backend's account endpoints in typed async calls. Each call builds a request body or
 * multipart form, hands it to the injected IHttpService and returns its result. Most calls return
 * a pair of success and error models chosen per endpoint. The subscription checks return a single
 * response, and the two parameterless refresh calls return a bool. Sign-in and account
 * confirmation tag the request with the MAUI device name, and sign-out reads the access token from
 * the shared user view model when it is called.
 */
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.ApiServices.Models.Response;
using BrilaTix.Models;
using BrilaTix.Shared;
using Microsoft.Maui.Devices;

namespace BrilaTix.ApiServices;

public class AccountApiService
{
    private readonly IHttpService _httpService;
    /// <summary>
    /// SignOut is the only method that reads this view model, and it sends whatever AccessToken the
    /// view model holds at that moment.
    /// </summary>
    private readonly IUserViewModel _userViewModel;

    public AccountApiService(IHttpService httpService, IUserViewModel userViewModel)
    {
        _httpService = httpService;
        _userViewModel = userViewModel;
    }

    /// <summary>
    /// The username goes into the Email field, and DeviceInfo.Name is sent with the credentials to
    /// identify the device to the server.
    /// </summary>
    public async Task<(SignInResponse, SignInErrorResponse)> SignIn(string username, string password)
    {
        return await _httpService.Post<SignInResponse, SignInErrorResponse>("Account/SignIn",
            new SignInRequest { Email = username, Password = password, Device = DeviceInfo.Name });
    }

    public async Task<(SignInResponse, SignInErrorResponse)> SignOut()
    {
        return await _httpService.Post<SignInResponse, SignInErrorResponse>("Account/SignOut",
            new SignOutRequest { AccessToken = _userViewModel.AccessToken });
    }

    public async Task<(SignInResponse, SignInErrorResponse)> ConfirmAccount(string email, string token)
    {
        return await _httpService.Post<SignInResponse, SignInErrorResponse>("Account/ConfirmAccount",
            new ActivationRequest { Email = email, Token = token, Device = DeviceInfo.Name });
    }

    /// <summary>
    /// This overload takes only a password and posts to Account/DeleteAccount. The two-argument
    /// overload below also needs the email and targets the endpoint named for accounts that are not
    /// logged in.
    /// </summary>
    public async Task<(Response, DeleteAccountErrorResponse)> DeleteAccount(string
        password)
    {
        return await _httpService.Post<Response, DeleteAccountErrorResponse>("Account/DeleteAccount",
            new DeleteAccountRequest { Password = password });
    }

    public async Task<(Response, DeleteAccountErrorResponse)> DeleteAccount(string email, string password)
    {
        return await _httpService.Post<Response, DeleteAccountErrorResponse>("Account/DeleteNotLoggedInAccount",
            new DeleteAccountNotLoggedInRequest { Email = email, Password = password });
    }

    /// <summary>
    /// When only the token is passed, the purchase type defaults to Apple and productId to null.
    /// Verify and RefreshSubscription(token, ...) send the same RefreshSubscriptionRequest shape
    /// and differ only in endpoint.
    /// </summary>
    public async Task<SubscriptionInformationResponse> VerifySubscription(string subscriptionToken,
        PurchaseType purchaseType = PurchaseType.Apple, string productId = null)
    {
        return await _httpService.Post<SubscriptionInformationResponse>("Account/VerifySubscription",
            new RefreshSubscriptionRequest { Token = subscriptionToken, ProductId = productId, Type = purchaseType });
    }

    public async Task<SubscriptionInformationResponse> RefreshSubscription(string subscriptionToken,
        PurchaseType purchaseType = PurchaseType.Apple, string productId = null)
    {
        return await _httpService.Post<SubscriptionInformationResponse>("Account/RefreshSubscription",
            new RefreshSubscriptionRequest { Token = subscriptionToken, ProductId = productId, Type = purchaseType });
    }

    /// <summary>
    /// Posts a typed UpdateUserRequest to Account/update. Update further down sends the same two
    /// names as an anonymous object to Account/Update and returns GenericSuccessResponse instead of
    /// Response.
    /// </summary>
    public async Task<(Response, GenericErrorResponse)> UpdateAccountDetails(string firstName,
        string lastName)
    {
        return await _httpService.Post<Response, GenericErrorResponse>("Account/update",
            new UpdateUserRequest { FirstName = firstName, LastName = lastName });
    }

    public async Task<(DetailsResponse, GenericErrorResponse)> GetAccountDetails()
    {
        return await _httpService.Get<DetailsResponse, GenericErrorResponse>("Account/Details");
    }

    public async Task<(GenericSuccessResponse, RegisterErrorResponse)> Register(RegisterRequest model)
    {
        return await _httpService.Post<GenericSuccessResponse, RegisterErrorResponse>("Account/Register2", model);
    }

    public async Task<(GenericSuccessResponse, GenericErrorResponse)> ForgotPassword(
        ForgotPasswordRequest model)
    {
        return await _httpService.Post<GenericSuccessResponse, GenericErrorResponse>("Account/ResetPassword2", model);
    }

    public async Task<(GenericSuccessResponse, GenericErrorResponse)> ResetPassword(
        ResetPasswordRequest model)
    {
        return await _httpService.Post<GenericSuccessResponse, GenericErrorResponse>("Account/ResetPasswordToken2",
            model);
    }

    /// <summary>
    /// Both parameterless refresh calls leave the endpoint and body to IHttpService and pass its
    /// bool straight through.
    /// </summary>
    public async Task<bool> RefreshTokens()
    {
       return await  _httpService.PostRefreshTokens();
    }

    public async Task<bool> RefreshSubscription()
    {
        return await _httpService.PostRefreshSubscription();
    }
    
    public async Task<(GenericSuccessResponse, GenericErrorResponse)> Update(string firstName,
        string lastName)
    {
        // The anonymous object takes its property names from the variable names firstName and
        // lastName.
        return await _httpService.Post<GenericSuccessResponse, GenericErrorResponse>("Account/Update", new
        {
            firstName, lastName
        });
    }
    
    public async Task<(GenericSuccessResponse, GenericErrorResponse)> ChangePassword(string currentPassword,
        string password)
    {
        return await _httpService.Post<GenericSuccessResponse, GenericErrorResponse>("Account/ChangePassword", new
        {
            currentPassword, password
        });
    }
    
    public async Task<(ProfileImageResponse, GenericErrorResponse)> UpdateImage(
        ProfileImageRequest image)
    {
        // Builds a form with a single file part named ImageData, using the image's ImageName as
        // the file name. The file part's own content type header is set explicitly.
        var content = new MultipartFormDataContent();
        var fileContent = new ByteArrayContent(image.ImageData);
        fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("multipart/form-data");
        content.Add(fileContent, "ImageData", image.ImageName);

        return await _httpService.PostMultipartForm<ProfileImageResponse, GenericErrorResponse>(
            "Account/UpdateProfileImage2", content);
    }

    public async Task<(GenericSuccessResponse, GenericErrorResponse)> ClearImage()
    {
        // Passes null as the body argument, so only the endpoint path distinguishes this call.
        return await _httpService.Post<GenericSuccessResponse, GenericErrorResponse>(
            "Account/ClearImage", null);
    }
}
