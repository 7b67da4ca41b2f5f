// Stand-in for the DogTracks backend's Account/* and notification2/* endpoints.
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.ApiServices.Models.Response;

namespace DogTracksApi;

public static class AccountEndpoints
{
    private class UpdateBody { public string FirstName, LastName; }
    private class PasswordBody { public string CurrentPassword, Password; }

    private static GenericErrorResponse Error(string code, string description) =>
        new() { Errors = new List<ErrorResponse> { new() { Code = code, Description = description } } };

    private static GenericSuccessResponse Ok => new() { Success = true };

    public static void Map(Api api)
    {
        api.Post("Account/Register2", Access.Anonymous, c =>
        {
            var r = c.Body<RegisterRequest>();
            if (string.IsNullOrWhiteSpace(r?.Email) || string.IsNullOrEmpty(r.Password) ||
                string.IsNullOrWhiteSpace(r.FirstName) || string.IsNullOrWhiteSpace(r.LastName))
            {
                throw new Fail(400, new RegisterErrorResponse());
            }

            if (c.S.FindUser(r.Email) != null)
            {
                throw new Fail(409, new RegisterErrorResponse());
            }

            var user = new User
            {
                Email = r.Email.Trim(), FirstName = r.FirstName.Trim(), LastName = r.LastName.Trim(),
                CountryCode = r.CountryCode, ConfirmToken = Store.NewToken()
            };
            c.S.SetPassword(user, r.Password);
            c.S.Users.Add(user);
            c.S.SendMail(user, "Confirm your DogTracks account", "/Account/ConfirmEmail", user.ConfirmToken);
            return Ok;
        });

        api.Post("Account/ConfirmAccount", Access.Anonymous, c =>
        {
            var r = c.Body<ActivationRequest>();
            var user = c.S.FindUser(r?.Email);
            if (user == null)
            {
                throw new Fail(400, new SignInErrorResponse { WrongCredentials = true });
            }

            if (user.Confirmed)
            {
                throw new Fail(400, new SignInErrorResponse { EmailAlreadyConfirmed = true });
            }

            if (user.ConfirmToken != r.Token)
            {
                throw new Fail(400, new SignInErrorResponse { WrongCredentials = true });
            }

            user.Confirmed = true;
            user.ConfirmToken = null;
            return c.S.SignIn(user, r.Device);
        });

        api.Post("Account/SignIn", Access.Anonymous, c =>
        {
            var r = c.Body<SignInRequest>();
            var user = c.S.FindUser(r?.Email);
            if (!c.S.CheckPassword(user, r?.Password))
            {
                throw new Fail(400, new SignInErrorResponse { WrongCredentials = true });
            }

            if (!user.Confirmed)
            {
                throw new Fail(400, new SignInErrorResponse { EmailNotConfirmed = true });
            }

            return c.S.SignIn(user, r.Device);
        });

        api.Post("Account/RefreshToken", Access.Anonymous, c =>
        {
            var r = c.Body<RefreshTokenRequest>();
            var user = c.S.ReadAccessToken(r?.Token, allowExpired: true);
            if (user == null || r.RefreshToken == null || !user.RefreshTokens.Remove(r.RefreshToken))
            {
                throw new Fail(400, new SignInErrorResponse { WrongCredentials = true });
            }

            return c.S.SignIn(user, r.Device);
        });

        api.Post("Account/ResetPassword2", Access.Anonymous, c =>
        {
            var user = c.S.FindUser(c.Body<ForgotPasswordRequest>()?.Email);
            if (user != null)
            {
                user.ResetToken = Store.NewToken();
                c.S.SendMail(user, "Reset your DogTracks password", "/ResetPasswordLink", user.ResetToken);
            }

            return Ok; // the same answer for unknown addresses
        });

        api.Post("Account/ResetPasswordToken2", Access.Anonymous, c =>
        {
            var r = c.Body<ResetPasswordRequest>();
            var user = c.S.FindUser(r?.Email);
            if (user?.ResetToken == null || user.ResetToken != r.Token)
            {
                throw new Fail(400, Error("InvalidToken", "Invalid token."));
            }

            if (string.IsNullOrEmpty(r.NewPassword) || r.NewPassword != r.NewPassword2)
            {
                throw new Fail(400, Error("PasswordMismatch", "The passwords do not match."));
            }

            c.S.SetPassword(user, r.NewPassword);
            user.ResetToken = null;
            user.Confirmed = true; // the mail reached the user
            return Ok;
        });

        api.Post("Account/DeleteNotLoggedInAccount", Access.Anonymous, c =>
        {
            var r = c.Body<DeleteAccountNotLoggedInRequest>();
            var user = c.S.FindUser(r?.Email);
            if (!c.S.CheckPassword(user, r?.Password))
            {
                throw new Fail(400, new DeleteAccountErrorResponse { WrongCredentials = true });
            }

            c.S.DeleteUser(user);
            return new EmptyResponse();
        });

        api.Get("Account/Details", Access.SignedIn, c =>
            new DetailsResponse { Id = c.Me.Id, FirstName = c.Me.FirstName, LastName = c.Me.LastName, ImageUrl = c.Me.ImageUrl });

        api.Post("Account/Update", Access.SignedIn, c =>
        {
            var r = c.Body<UpdateBody>();
            if (string.IsNullOrWhiteSpace(r?.FirstName) || string.IsNullOrWhiteSpace(r.LastName))
            {
                throw new Fail(400, Error("InvalidName", "First and last name are needed."));
            }

            c.Me.FirstName = r.FirstName.Trim();
            c.Me.LastName = r.LastName.Trim();
            return Ok;
        });

        api.Post("Account/ChangePassword", Access.SignedIn, c =>
        {
            var r = c.Body<PasswordBody>();
            if (!c.S.CheckPassword(c.Me, r?.CurrentPassword))
            {
                throw new Fail(400, Error("PasswordMismatch", "Incorrect password."));
            }

            if (string.IsNullOrEmpty(r.Password))
            {
                throw new Fail(400, Error("PasswordTooShort", "The new password is empty."));
            }

            c.S.SetPassword(c.Me, r.Password);
            return Ok;
        });

        api.Post("Account/UpdateProfileImage2", Access.SignedIn, c =>
        {
            if (!c.Files.TryGetValue("ImageData", out var file) || file.Data.Length == 0)
            {
                throw new Fail(400, Error("NoImage", "No image was sent."));
            }

            c.Me.ImageUrl = SaveImage(c.S, "user", file.Data);
            return new ProfileImageResponse { ImageUrl = c.Me.ImageUrl };
        });

        api.Post("Account/ClearImage", Access.SignedIn, c =>
        {
            c.Me.ImageUrl = null;
            return Ok;
        });

        // Billing: no store purchase is checked here, so only a subscription set in-process (Store.SetSubscription) is valid.
        Func<Call, object> subscription = c => new SubscriptionInformationResponse
        {
            ValidSubscription = c.Me.Subscribed,
            SubscriptionExpiration = c.Me.Subscribed ? c.Me.SubscriptionValidUntil : null
        };
        api.Post("Account/VerifySubscription", Access.SignedIn, subscription);
        api.Post("Account/RefreshSubscription", Access.SignedIn, subscription);

        api.Post("notification2/RegisterDevice", Access.SignedIn, c =>
        {
            var r = c.Body<AddDeviceRequest>();
            if (string.IsNullOrEmpty(r?.Token))
            {
                throw new Fail(400, Error("NoToken", "No device token."));
            }

            c.Me.Devices[r.Token] = new AddDeviceInfo(r.Name, (int)r.DeviceType);
            return Ok;
        });
    }

    /// <summary>Keeps an uploaded image and answers its URL relative to the site root.</summary>
    public static string SaveImage(Store store, string prefix, byte[] data)
    {
        var name = $"{prefix}_{Guid.NewGuid():N}.jpg";
        store.Images[name] = data;
        return "/images/" + name;
    }
}
