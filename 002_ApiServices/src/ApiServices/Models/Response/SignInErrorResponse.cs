using BrilaTix.ApiServices.Models.Response;

namespace BrilaTix.ApiServices.Models.Response
{
    public class SignInErrorResponse : ErrorBaseResponse
    {
        /// <summary>
        /// The credentials were not valid
        /// </summary>
        public bool WrongCredentials { get; set; }

        /// <summary>
        /// The user is banned.
        /// </summary>
        public bool Banned { get; set; }

        /// <summary>
        /// The users e-mail has not been confirmed.
        /// </summary>
        public bool EmailNotConfirmed { get; set; }

        /// <summary>
        /// When the user is already confirmed, don\'t display the button
        /// </summary>
        public bool EmailAlreadyConfirmed { get; set; }
    }
}
