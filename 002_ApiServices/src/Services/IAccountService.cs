/*
 * Contract for account operations. Most calls return a result together with an error body for that
 * call, so callers check both parts of the pair. UpdateProfileImage returns only a bool.
 */
using System.Threading.Tasks;
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.ApiServices.Models.Response;

namespace BrilaTix.Services
{
    public interface IAccountService
    {
        Task<(bool, SignInErrorResponse)> SignIn(string email, string password);
        Task<(DetailsResponse, GenericErrorResponse)> Details();
        Task<(bool, GenericErrorResponse)> Update(string firstName, string lastName);
        Task<(bool, GenericErrorResponse)> ChangePassword(string currentPassword, string password);
        Task<(bool, RegisterErrorResponse)> Register(RegisterRequest model);
        Task<(bool, SignInErrorResponse)> ConfirmAccount(string email, string token, bool signIn);
        Task<(bool, DeleteAccountErrorResponse)> DeleteAccount(string email, string password);
        /// <summary>
        /// VerifySubscription and RefreshSubscription share one shape: a store token and product id
        /// go in, and a named success flag and error come out.
        /// </summary>
        Task<(bool success, SignInErrorResponse error)> VerifySubscription(string token, string productId);
        Task<(bool success, SignInErrorResponse error)> RefreshSubscription(string token, string productId);
        Task<(bool, GenericErrorResponse)> ForgotPassword(string email);
        Task<(bool, GenericErrorResponse)> ResetPassword(ResetPasswordRequest model);
        Task<bool> UpdateProfileImage(string path);
    }
}
