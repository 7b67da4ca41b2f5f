/*
 * Holds the user's tokens and name in memory and copies every assignment into SettingsHelper
 * through the property setters.
 */
using BrilaTix.Helpers;

namespace BrilaTix.Shared
{
    public class CurrentUser
    {
        private string _accessToken;
        private string _refreshToken;
        private string _username;


        public string AccessToken
        {
            get => _accessToken;
            set
            {
                _accessToken = value;
                SettingsHelper.Token = value;
            }
        }

        public string RefreshToken
        {
            get => _refreshToken;
            set
            {
                _refreshToken = value;
                SettingsHelper.RefreshToken = value;
            }
        }

        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                SettingsHelper.Username = value;
            }
        }

        public bool IsSignedIn()
        {
            // The user counts as signed in only when both tokens are non-empty. After Destroy both
            // are null, so this returns false.
            return (!string.IsNullOrEmpty(AccessToken) && !string.IsNullOrEmpty(RefreshToken));
        }

        public void UpdateTokens(string accessToken, string refreshToken)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
        }

        /// <summary>
        /// Clears both tokens in memory and, through the setters, in SettingsHelper. Username is
        /// kept.
        /// </summary>
        public void Destroy()
        {
            AccessToken = null;
            RefreshToken = null;
        }
    }
}
