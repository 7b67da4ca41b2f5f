/*
 * Wraps the AccountApiService calls and turns each (response, error) pair into a (success flag,
 * error) tuple. On success it applies side effects: it updates the shared IUserViewModel, calls
 * PurgeOnlineData on the track and dog services, or resets SettingsHelper counters. Sign-in and
 * account confirmation both go through HandleSignIn. HandleSignIn puts the new tokens on the view
 * model before it requests account details, and it signs the user out again if that request fails.
 * The subscription calls choose the store from the platform the app is running on.
 */
using System.IO;
using System.Threading.Tasks;
using BrilaTix.ApiServices;
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.ApiServices.Models.Response;
using BrilaTix.Helpers;
using BrilaTix.Models;
using BrilaTix.Shared;
using Microsoft.Maui.Devices;

namespace BrilaTix.Services
{
    public class AccountService : IAccountService
    {
        private readonly TrackService _trackService;
        private readonly DogService _dogService;
        private readonly AccountApiService _accountApiService;
        private readonly IUserViewModel _userViewModel;
        private readonly NotificationService _notificationService;

        public AccountService(TrackService trackService, DogService dogService, AccountApiService accountApiService, IUserViewModel userViewModel, NotificationService notificationService)
        {
            _trackService = trackService;
            _dogService = dogService;
            _userViewModel = userViewModel;
            _accountApiService = accountApiService;
            _notificationService = notificationService;
        }


        /// <summary>
        /// HandleSignIn counts any non-null SignInResponse as success. On failure, the API's
        /// SignInErrorResponse is passed back unchanged.
        /// </summary>
        public async Task<(bool, SignInErrorResponse)> SignIn(string email, string password)
        {
            var (signInResponse, signInErrorResponse) = await _accountApiService.SignIn(email, password);

            return await HandleSignIn(email, signInResponse, signInErrorResponse);
        }

        public async Task<(DetailsResponse, GenericErrorResponse)> Details()
        {
            var (detailsResponse, errorResponse) = await _accountApiService.GetAccountDetails();

            return (detailsResponse, errorResponse);
        }

        public async Task<(bool, GenericErrorResponse)> Update(string firstName, string lastName)
        {
            var (genericResponse, errorResponse) = await _accountApiService.Update(firstName, lastName);

            // Success depends only on the update's error. The follow-up Details call only
            // refreshes the names on the view model, and a failure there is ignored, so true is
            // still returned.
            if(errorResponse == null)
            {
                // Update user model
                var (detailsResponse, detailsError) = await Details();

                if(detailsResponse != null)
                {
                    _userViewModel.FirstName = detailsResponse.FirstName;
                    _userViewModel.LastName = detailsResponse.LastName;
                }

                return (true, null);
            }

            return (false, errorResponse);
        }

        public async Task<(bool, GenericErrorResponse)> ChangePassword(string currentPassword, string password)
        {  
            var (genericResponse, errorResponse) = await _accountApiService.ChangePassword(currentPassword, password);

            if (errorResponse == null)
            {
                return (true, null);
            }

            return (false, errorResponse);
        }


        public async Task<(bool, RegisterErrorResponse)> Register(RegisterRequest model)
        {
            var (genericSuccessResponse, registerErrorResponse) = await _accountApiService.Register(model);

            // Success is judged by the success response, not by the error. The error is returned
            // in both branches, whether it is null or not.
            if (genericSuccessResponse != null)
            {
                return (true, registerErrorResponse);
            }
            else
            {
                return (false, registerErrorResponse);
            }
        }

        public async Task<(bool, SignInErrorResponse)> ConfirmAccount(string email, string token, bool signIn)
        {
            // When signIn is false, a confirmed account reports success without storing tokens or
            // loading details.
            var (signInResponse, signInErrorResponse) = await _accountApiService.ConfirmAccount(email, token);
            return await HandleSignIn(email, signInResponse, signInErrorResponse, signIn);
        }

        public async Task<(bool, DeleteAccountErrorResponse)> DeleteAccount(string email, string password)
        {
            var (genericSuccessResponse, deleteAccountErrorResponse) = await _accountApiService.DeleteAccount(email, password);

            // The purge calls run only after the server reports no error. On failure, the track
            // and dog services are not touched.
            if (deleteAccountErrorResponse != null)
            {
                return (false, deleteAccountErrorResponse);
            }

            // Delete all online data!
            _trackService.PurgeOnlineData();
            _dogService.PurgeOnlineData();

            return (true, deleteAccountErrorResponse);
        }

        public async Task<(bool, SignInErrorResponse)> VerifySubscription(string token, string productId)
        {
            // Android maps to GooglePlay, and every other platform maps to AppleAppStore.
            var purchaseType = DeviceInfo.Current.Platform == DevicePlatform.Android ? PurchaseType.GooglePlay : PurchaseType.AppleAppStore;
            var response = await _accountApiService.VerifySubscription(token, purchaseType, productId);

            return (response.ValidSubscription, null);
        }

        public async Task<(bool, SignInErrorResponse)> RefreshSubscription(string token, string productId)
        {

            var purchaseType = DeviceInfo.Current.Platform == DevicePlatform.Android ? PurchaseType.GooglePlay : PurchaseType.AppleAppStore;
            var result = await _accountApiService.RefreshSubscription(token, purchaseType, productId);

            // For a valid subscription, the tokens are refreshed before NotSignedInCounter is
            // reset to 0. An invalid one leaves both alone and returns false.
            if (result.ValidSubscription)
            {
                await _accountApiService.RefreshTokens();
                SettingsHelper.NotSignedInCounter = 0;
                return (result.ValidSubscription, null);
            }

            return (false, null);
        }

        public async Task<(bool, GenericErrorResponse)> ForgotPassword(string email)
        {
            // The email is wrapped in a ForgotPasswordRequest. Success follows a non-null success
            // response, and the error is returned either way.
            var (genericSuccessResponse, genericErrorResponse) = await _accountApiService.ForgotPassword(new ForgotPasswordRequest { Email = email });

            if (genericSuccessResponse != null)
            {
                return (true, genericErrorResponse);
            }

            return (false, genericErrorResponse);
        }

        public async Task<(bool, GenericErrorResponse)> ResetPassword(ResetPasswordRequest model)
        {
            // Success is decided the same way as in ForgotPassword: a non-null success response
            // means true.
            var (genericSuccessResponse, genericErrorResponse) = await _accountApiService.ResetPassword(model);

            if (genericSuccessResponse != null)
            {
                return (true, genericErrorResponse);
            }

            return (false, genericErrorResponse);
        }

        /// <summary>
        /// Returns false, rather than throwing, when the file is empty, when the API returns an
        /// error, or when reading, resizing or uploading throws.
        /// </summary>
        public async Task<bool> UpdateProfileImage(string path)
        {
            try
            {
                var bytes = await File.ReadAllBytesAsync(path);
                if (bytes.Length == 0)
                {
                    return false;
                }

                // Resize
                bytes = ImageHelper.ResizeImage(bytes, 600);

                // The upload name keeps the file's base name but forces .jpg. For example,
                // /photos/dog.png becomes dog.jpg.
                var (profileImageResponse, errorResponse) = await _accountApiService.UpdateImage(new ProfileImageRequest()
                {
                    ImageName = Path.GetFileNameWithoutExtension(path) + ".jpg", // Image is scaled to jpg
                    ImageData = bytes

                });

                if (errorResponse != null)
                {
                    return false;
                }
                else
                {
                    // The view model receives the result of ImageHelper.GetImage for the returned
                    // URL at 450, not the raw URL. HandleSignIn makes the same call.
                    _userViewModel.ImageUrl = await ImageHelper.GetImage(profileImageResponse.ImageUrl, 450);
                }
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// A null signInResponse means failure and returns the API's error. signIn defaults to
        /// true, so SignIn always stores the session.
        /// </summary>
        private async Task<(bool, SignInErrorResponse)> HandleSignIn(string email, SignInResponse signInResponse, SignInErrorResponse signInErrorResponse, bool signIn = true)
        {
            if (signInResponse != null)
            {
                // Sign in the user
                
                if (signIn)
                {
                    _userViewModel.SignedIn = true;
                    _userViewModel.Email = email;
                    _userViewModel.AccessToken = signInResponse.Token;
                    _userViewModel.RefreshToken = signInResponse.RefreshToken;

                    // LastLoginName is saved before the details call, so it is kept even if that
                    // call fails and the user is signed out.
                    SettingsHelper.LastLoginName = email;

                    // Fetch the account details to update headers....
                    var (detailsResponse, detailsError) = await _accountApiService.GetAccountDetails();

                    if (detailsResponse != null)
                    {
                        _userViewModel.Id = detailsResponse.Id;
                        _userViewModel.FirstName = detailsResponse.FirstName;
                        _userViewModel.LastName = detailsResponse.LastName;
                        _userViewModel.ImageUrl = await ImageHelper.GetImage(detailsResponse.ImageUrl, 450);

                        // Device registration is awaited only after the details have loaded, so it
                        // finishes before success is reported.
                        await _notificationService.RegisterDevice();

                        return (true, null);
                    }
                    else
                    {
                        // This call failed!!!!!

                        // Sign out ....
                        _userViewModel.SignOut();

                        // Returns an empty SignInErrorResponse because the details call yields a
                        // GenericErrorResponse, which does not fit this return type.
                        return (false, new SignInErrorResponse());
                    }
                }
                else
                {
                    return (true, null);
                }

            }

            return (false, signInErrorResponse);
        }

    }

}
