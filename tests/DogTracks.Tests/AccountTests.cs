/*
 * Drives the account flows end to end through the app's own startup. Launch builds a fresh
 * application and activity, and each test then moves the Shell to a page, fills its Entry controls
 * by their localized placeholders and runs view-model commands, while Run answers every alert or
 * confirm popup. Results are checked in the app (signed-in user, current page, flyout header,
 * PhoneOutbox) and in the server's Store (mails, users, passwords). Launch must come first in each
 * test, because User, Res, Header and the page helpers all read the services and shell it sets;
 * Dispose signs the user out afterwards.
 */
using System.Web;
using Android.Content;
using Android.Runtime;
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.Helpers;
using BrilaTix.Services;
using BrilaTix.Shared;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Input;
using DogTracks.Account;
using DogTracks.Controls;
using DogTracksApi;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Plugin.InAppBilling;
using SkiaSharp;
using static DogTracks.Tests.CoreSetup;

namespace DogTracks.Tests;

// The account jobs on the app as Android starts it, pages from its shell and DI, the backend stand-in on loopback; dialogs answered by their own buttons
public class AccountTests : IDisposable
{
    /// <summary>
    /// CoreSetup.Backend is lazy, so the server starts only when a test instance first reads Value;
    /// every test here then shares that one Store and base URL.
    /// </summary>
    private static readonly Lazy<(Store Store, string Url)> Server = CoreSetup.Backend;

    /// <summary>
    /// Reading Value in a field initializer means the first test instance to be constructed starts
    /// the server.
    /// </summary>
    private readonly Store _store = Server.Value.Store;
    private MainActivity _activity;
    private IServiceProvider _services;
    private Shell _shell;
    /// <summary>
    /// Resolved again on each read from the current _services, so after a second Launch it reads
    /// the new application's container and not the old one.
    /// </summary>
    private IUserViewModel User => _services.GetRequiredService<IUserViewModel>();
    private string Res(string key) => _services.GetRequiredService<ILocalizer>().GetString(key);
    /// <summary>
    /// The cast throws if the flyout header's BindingContext is of any other type, so header
    /// commands are only reachable once the shell has its header.
    /// </summary>
    private MenuHeaderViewModel Header => (MenuHeaderViewModel)((View)_shell.FlyoutHeader).BindingContext;

    /// <summary>
    /// A null link starts the app from the launcher (ActionMain); a link starts it through an
    /// ActionView intent carrying that URI, which the tests use for mailed links.
    /// </summary>
    private void Launch(string link = null)
    {
        // Set before OnCreate so the services the application builds send their requests to the
        // test server.
        SettingsHelper.BaseUrl = Server.Value.Url;
        // Popups left open by an earlier test are closed first; a ConfirmPopup is closed with
        // false, since a null result would break the bool unboxing in ConfirmAsync.
        foreach (var popup in Popup.Open) popup.Close(popup is ConfirmPopup ? false : null); // MessageService.ConfirmAsync unboxes a bool
        var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        CoreSetup.AwaitEarlierApp();
        application.OnCreate();
        _services = application.Services;
        // Clears any user kept from an earlier test before the activity starts, so no page opens
        // already signed in.
        User.SignOut();
        _activity = new MainActivity { Intent = link == null ? new Intent(Intent.ActionMain) : new Intent(Intent.ActionView, Android.Net.Uri.Parse(link)) };
        lock (_store) // as on the phone's one UI thread: OnStart runs before the server's answers to the launch link are handled
        {
            _activity.Create();
            Application.Current.SendStart();
        }
        // Read after SendStart so it is the Shell the new activity created, not one from an
        // earlier launch.
        _shell = Shell.Current;
    }

    /// <summary>
    /// xUnit makes a new instance per test and disposes it afterwards, so every test ends signed
    /// out.
    /// </summary>
    public void Dispose() => User.SignOut();

    // An account registered through the app's service, confirmed with the mailed token (and signed in); the address has a plus
    private async Task<string> Account(bool confirm = true, bool signIn = false)
    {
        var email = $"ann+{Guid.NewGuid():N}@dogs.test";
        var account = _services.GetRequiredService<IAccountService>();
        await account.Register(new RegisterRequest { FirstName = "Ann", LastName = "Lee", Email = email, Password = "Secret-12", CountryCode = "SE" });
        if (confirm) await account.ConfirmAccount(email, HttpUtility.ParseQueryString(new Uri(_store.LastMail(email).Link).Query)["token"], signIn);
        return email;
    }

    /// <summary>
    /// Depth-first, with each element before its children: a page, then its layout, then the
    /// layout's entries.
    /// </summary>
    private static IEnumerable<Element> All(Element e) => e.LogicalChildren.SelectMany(All).Prepend(e);

    /// <summary>
    /// Works on pairs: the first entry of each pair is prefixed with Account_ and localized to find
    /// the Entry by its placeholder, and the second is typed into it. An odd count throws on the
    /// missing text, and First throws when no Entry has that placeholder.
    /// </summary>
    private void Type(params string[] keyText) // Account_* placeholder key, text, ...
    {
        for (var i = 0; i < keyText.Length; i += 2)
            All(_shell.CurrentPage).OfType<Entry>().First(e => e.Placeholder == Res("Account_" + keyText[i])).Text = keyText[i + 1];
    }

    /// <summary>
    /// Polls until the page in view is bound to a T, so a test can wait out a navigation and get
    /// that page's view model in one call.
    /// </summary>
    private async Task<T> On<T>()
    {
        await Eventually(() => _shell.CurrentPage?.BindingContext is T);
        return (T)_shell.CurrentPage.BindingContext;
    }

    // Waits for the app's work, answering each dialog it opens (confirm / close, or cancel); returns the dialogs' messages
    private static async Task<List<string>> Run(Task work, bool confirm = true)
    {
        var said = new List<string>();
        while (!work.IsCompleted)
        {
            if (Popup.Open.LastOrDefault(p => p is AlertPopup or ConfirmPopup) is { } popup) // (the review prompt may come up beside them)
            {
                said.Add(All(popup).OfType<Label>().Single(l => l.StyleId == "TextLabel").Text);
                All(popup).OfType<Button>().First(b => b.StyleId is "CloseButton" || b.StyleId == (confirm ? "ConfirmButton" : "CancelButton")).SendClicked();
            }
            await Task.Delay(20);
        }
        await work;
        return said;
    }

    [Fact]
    public async Task Register_names_a_missing_field_then_creates_the_account_and_mails_the_link()
    {
        Launch();
        await _shell.GoToAsync(nameof(RegisterPage)); // the app comes here after a store purchase; this phone's billing is unpaid
        var vm = await On<RegisterPageViewModel>();
        var email = $"{Guid.NewGuid():N}@dogs.test";
        Type("Register_FirstNamePlaceholder", "Ann", "Register_LastNamePlaceholder", "Lee",
            "Register_EmailPlaceholder", email, "Register_PasswordPlaceholder", "Secret-12");
        // Comparing with a one-element array checks that exactly one dialog came up, the
        // incorrect-data message, because no country has been picked yet.
        Assert.Equal(new[] { Res("Account_Register_IncorrectDataMessage") }, await Run(vm.RegisterCommand.ExecuteAsync(null))); // no country

        // Single throws if the page has more than one Picker; the country is chosen by its Culture
        // value, SE.
        All(_shell.CurrentPage).OfType<Picker>().Single().SelectedItem = vm.Countries.First(c => c.Culture == "SE");
        Assert.Empty(await Run(vm.RegisterCommand.ExecuteAsync(null)));
        Assert.True(vm.RegistrationSuccess);
        // The confirmation mail must have reached the Store, with a link to the confirm-email
        // path.
        Assert.Equal("/Account/ConfirmEmail", new Uri(_store.LastMail(email).Link).LocalPath);
        // Opening the mail app hands an activity request to PhoneOutbox, which is printed and
        // kept, and the app then leaves the register page.
        vm.OpenDefaultEmailAppCommand.Execute(null); // the phone's mail app, and back
        await Eventually(() => _shell.CurrentPage is not RegisterPage);
        Assert.Contains(PhoneOutbox.Items, i => i.Kind == "activity" && i.Text.Contains(Intent.CategoryAppEmail));
    }

    [Fact]
    public async Task Confirmation_link_as_launch_intent_confirms_on_the_login_page_and_signs_in()
    {
        // The first launch is only there to get a service container for registering; the second
        // starts a fresh app with the unused confirmation link as its launch intent.
        Launch();
        var email = await Account(confirm: false);
        Launch(_store.LastMail(email).Link);
        var vm = await On<LoginPageViewModel>();
        // The login page starts its own StartupCommand when it sees the link; awaiting its task
        // through Run answers the verified dialog, and Contains allows other dialogs beside it.
        Assert.Contains(Res("Account_Login_AccountVerifiedMessage"), await Run(vm.StartupCommand.ExecutionTask));
        Assert.Equal((true, email), (User.SignedIn, User.Email));
    }

    [Fact]
    public async Task Sign_in_alerts_a_wrong_password_then_the_menu_header_shows_the_user()
    {
        Launch();
        var email = await Account();
        await Header.SignInCommand.ExecuteAsync(null);
        var vm = await On<LoginPageViewModel>();
        Type("Login_UsernameLabel", email, "Login_PasswordLabel", "Wrong-123");
        Assert.Contains(Res("Account_Login_WrongCredentialsMessage"), await Run(vm.SignInCommand.ExecuteAsync(null)));
        Assert.False(User.SignedIn);

        // Only the password is typed again; the email stays in its Entry from the first attempt.
        Type("Login_PasswordLabel", "Secret-12");
        await Run(vm.SignInCommand.ExecuteAsync(null));
        Assert.True(User.SignedIn);
        // The header shows the first name given in Account, Ann.
        Assert.Contains(All((Element)_shell.FlyoutHeader).OfType<Label>(), l => l.Text == "Ann");
    }

    [Fact]
    public async Task Edit_profile_saves_names_photo_and_a_new_password()
    {
        Launch();
        var email = await Account(signIn: true);
        await Header.EditProfileCommand.ExecuteAsync(null);
        var vm = await On<EditProfileViewModel>();
        await vm.StartupCommand.ExecutionTask;
        Type("EditProfile_FirstNamePlaceholder", "Anna", "EditProfile_LastNamePlaceholder", "Berg");
        // GetTempFileName creates a real file, but the appended suffix names a path that does not
        // exist, so the picker hands over a file that cannot be read.
        MediaPicker.PickedFile = Path.GetTempFileName() + ".gone.png"; // a photo the phone can't read: the user is told, nothing changes
        vm.ShowBottomSheetCommand.Execute(null);
        vm.UploadImageCommand.Execute(null);
        // Run wraps the wait for the bottom sheet to close, so it answers the error alert that
        // appears while the upload fails.
        Assert.Equal(new[] { Res("Core_ErrorMessageLabel") }, await Run(Eventually(() => !vm.ShowBottomSheetBool)));
        Assert.Null(vm.EditProfileModel.ImageUrl);
        // A blank 40 by 30 bitmap encoded as PNG at quality 90 is written to a new temp path,
        // which is set as the picked file in the same expression.
        using (var photo = new SKBitmap(40, 30)) // the file the phone's picker hands over
            File.WriteAllBytes(MediaPicker.PickedFile = Path.GetTempFileName() + ".png", photo.Encode(SKEncodedImageFormat.Png, 90).ToArray());
        vm.UploadImageCommand.Execute(null);
        await Eventually(() => vm.EditProfileModel.ImageUrl != null);
        // Calling the account service with a missing file returns false and does not throw.
        Assert.False(await _services.GetRequiredService<IAccountService>().UpdateProfileImage(Path.GetTempFileName() + ".gone.png"));
        // The readable photo's path is kept so the same photo can be picked again once the server
        // is unreachable.
        var picked = MediaPicker.PickedFile; // then one it can't read, which drops the first: Save still works
        MediaPicker.PickedFile = Path.GetTempFileName() + ".gone.png";
        vm.ShowBottomSheetCommand.Execute(null);
        vm.UploadImageCommand.Execute(null);
        await Run(Eventually(() => !vm.ShowBottomSheetBool));

        // Nothing listens on port 1 of the loopback address, so every request fails; Save is tried
        // with the unreadable photo and again with the readable one, and the page must stay.
        // BaseUrl is restored before the password steps.
        SettingsHelper.BaseUrl = "http://127.0.0.1:1/"; // the phone is offline: the photo is not saved, the user stays
        await Run(vm.SaveCommand.ExecuteAsync(null));
        MediaPicker.PickedFile = picked;
        vm.ShowBottomSheetCommand.Execute(null);
        vm.UploadImageCommand.Execute(null);
        await Eventually(() => !vm.ShowBottomSheetBool);
        await Run(vm.SaveCommand.ExecuteAsync(null));
        Assert.IsType<EditProfilePage>(_shell.CurrentPage);
        SettingsHelper.BaseUrl = Server.Value.Url;

        Type("EditProfile_CurrentPasswordPlaceholder", "Secret-12", "EditProfile_NewPasswordPlaceholder", "Secret-34",
            "EditProfile_RepeatPasswordPlaceholder", "Secret-43");
        // The repeated password differs from the new one, so Save shows the mismatch message and
        // nothing else.
        Assert.Equal(new[] { Res("Account_EditProfile_PasswordMismatch") }, await Run(vm.SaveCommand.ExecuteAsync(null)));
        Type("EditProfile_RepeatPasswordPlaceholder", "Secret-34");
        Assert.Empty(await Run(vm.SaveCommand.ExecuteAsync(null)));

        // A successful Save leaves the edit page; the Store then shows the new names, a stored
        // image URL and the new password.
        Assert.IsNotType<EditProfilePage>(_shell.CurrentPage);
        var user = _store.FindUser(email);
        Assert.Equal(("Anna", "Berg", true), (user.FirstName, user.LastName, user.ImageUrl != null));
        Assert.True(_store.CheckPassword(user, "Secret-34"));
    }

    [Fact]
    public async Task Sign_out_from_the_menu_header_asks_first()
    {
        Launch();
        await Account(signIn: true);
        // The first sign-out is answered with Cancel, which records the logout question and leaves
        // the user signed in; the second is confirmed and signs out.
        Assert.Equal(new[] { Res("LeftMenu_LogoutPopupMessage") }, await Run(Header.SignOutCommand.ExecuteAsync(null), confirm: false));
        Assert.True(User.SignedIn);
        await Run(Header.SignOutCommand.ExecuteAsync(null));
        Assert.True(User.NotSignedIn);
    }

    [Fact]
    public async Task Forgotten_password_is_reset_from_the_mailed_link_and_signs_in()
    {
        Launch();
        var email = await Account();
        await _shell.GoToAsync(nameof(LoginPage));
        await (await On<LoginPageViewModel>()).ForgotPasswordCommand.ExecuteAsync(null);
        var forgot = await On<ForgotPasswordPageViewModel>();
        Type("ForgotPassword_ResetPasswordEmailPlaceholder", email);
        await Run(forgot.ResetPasswordCommand.ExecuteAsync(null));
        Assert.True(forgot.ResetPasswordSuccess);

        // A new intent reaches the activity that is already running, so the reset link is handled
        // without a new launch.
        _activity.NewIntent(new Intent(Intent.ActionView, Android.Net.Uri.Parse(_store.LastMail(email).Link))); // opened while the app runs
        var reset = await On<ResetPasswordPageViewModel>();
        // The reset page takes the email from the link's query.
        Assert.Equal(email, reset.ResetEmail);
        Type("ResetPassword_ResetPasswordPlaceholder", "Secret-56");
        await Run(reset.ResetPasswordCommand.ExecuteAsync(null));
        await reset.SignInButtonCommand.ExecuteAsync(null);

        var login = await On<LoginPageViewModel>();
        Type("Login_UsernameLabel", email, "Login_PasswordLabel", "Secret-56");
        await Run(login.SignInCommand.ExecuteAsync(null));
        Assert.True(User.SignedIn);
    }

    [Fact]
    public async Task Premium_plan_leads_to_the_subscription_page_where_a_purchase_stays_unpaid()
    {
        Launch();
        await Account(signIn: true);
        await _shell.GoToAsync(nameof(PremiumPlanPage));
        var plan = await On<PremiumPlanPageViewModel>();
        // The user is already signed in, so the plan page must not show a visible sign-in button
        // for premium.
        Assert.DoesNotContain(All(_shell.CurrentPage).OfType<Button>(), b => b.IsVisible && b.Text == Res("Account_PremiumPlan_SignInPremiumButton"));
        plan.RegisterCommand.Execute(null);

        var vm = await On<SubscriptionPageViewModel>();
        await vm.StartupCommand.ExecutionTask;
        // == on object compares references, so this finds the visible button bound to the same
        // first subscription object.
        var buy = All(_shell.CurrentPage).OfType<Button>().First(b => b.IsVisible && b.CommandParameter == vm.Subscriptions[0]);
        buy.SendClicked();
        // ExecutionTask stays null until the command starts, hence the null-conditional and the
        // comparison with true.
        await Eventually(() => ((IAsyncRelayCommand)buy.Command).ExecutionTask?.IsCompleted == true);
        Assert.IsType<SubscriptionPage>(_shell.CurrentPage);
        // Billing on this phone is not paid, so the page stays, the user gets no subscription and
        // no purchase is recorded.
        Assert.False(User.ValidSubscription);
        Assert.Empty(await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription));
    }
}
