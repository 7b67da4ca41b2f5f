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
using DogTracksApi;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Plugin.InAppBilling;
using SkiaSharp;

namespace DogTracks.Tests;

// The account jobs: the app started as Android does (MainActivity, launch intent), its pages and view models from the shell and DI,
// the backend stand-in on loopback; dialogs are answered by tapping their own buttons
public class AccountTests : IDisposable
{
    private static readonly Lazy<(Store Store, string Url)> Server = new(() =>
    {
        var app = Program.Start();
        return (app.Services.GetRequiredService<Store>(), app.Urls.First() + "/");
    });

    private readonly Store _store = Server.Value.Store;
    private MainActivity _activity;
    private IServiceProvider _services;
    private IUserViewModel User => _services.GetRequiredService<IUserViewModel>();
    private string Res(string key) => _services.GetRequiredService<ILocalizer>().GetString(key);

    private Shell Launch(string link = null)
    {
        SettingsHelper.BaseUrl = Server.Value.Url;
        foreach (var popup in Popup.Open) popup.Close();
        var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        application.OnCreate();
        _services = application.Services;
        User.SignOut();
        _activity = new MainActivity { Intent = link == null ? new Intent(Intent.ActionMain) : new Intent(Intent.ActionView, Android.Net.Uri.Parse(link)) };
        lock (_store) // as on the phone's one UI thread: OnStart runs before the launch link's answers from the server are handled
        {
            _activity.Create();
            Application.Current.SendStart();
        }
        return Shell.Current;
    }

    public void Dispose() => User.SignOut();

    private async Task<string> Account(bool confirm = true, bool signIn = false)
    {
        var email = $"{Guid.NewGuid():N}@dogs.test";
        var account = _services.GetRequiredService<IAccountService>();
        await account.Register(new RegisterRequest { FirstName = "Ann", LastName = "Lee", Email = email, Password = "Secret-12", CountryCode = "SE" });
        if (confirm) await account.ConfirmAccount(email, HttpUtility.ParseQueryString(new Uri(_store.LastMail(email).Link).Query)["token"], signIn);
        return email;
    }

    private static IEnumerable<Element> All(Element e) => e.LogicalChildren.SelectMany(All).Prepend(e);

    private static void Type(Shell shell, string placeholder, string text) =>
        All(shell.CurrentPage).OfType<Entry>().First(e => e.Placeholder == placeholder).Text = text;

    private static MenuHeaderViewModel Header(Shell shell) => (MenuHeaderViewModel)((View)shell.FlyoutHeader).BindingContext;

    private static async Task Until(Func<bool> done)
    {
        for (var i = 0; !done(); i++)
        {
            if (i == 400) throw new TimeoutException("the app did not get there");
            await Task.Delay(25);
        }
    }

    private static async Task<T> On<T>(Shell shell)
    {
        await Until(() => shell.CurrentPage?.BindingContext is T);
        return (T)shell.CurrentPage.BindingContext;
    }

    // Waits for the app's work, answering each dialog it opens (confirm / close, or cancel); returns the dialogs' messages
    private static async Task<List<string>> Run(Task work, bool confirm = true)
    {
        var said = new List<string>();
        while (!work.IsCompleted)
        {
            if (Popup.Open.LastOrDefault() is { } popup)
            {
                var buttons = All(popup).OfType<Button>().ToList();
                said.Add(All(popup).OfType<Label>().Single(l => l.StyleId == "TextLabel").Text);
                buttons.First(b => b.StyleId is "CloseButton" || b.StyleId == (confirm ? "ConfirmButton" : "CancelButton")).SendClicked();
            }
            await Task.Delay(20);
        }
        await work;
        return said;
    }

    [Fact]
    public async Task Register_names_a_missing_field_then_creates_the_account_and_mails_the_link()
    {
        var shell = Launch();
        await shell.GoToAsync(nameof(RegisterPage)); // the app comes here after a store purchase; this phone's billing is unpaid
        var vm = await On<RegisterPageViewModel>(shell);
        var email = $"{Guid.NewGuid():N}@dogs.test";
        Type(shell, Res("Account_Register_FirstNamePlaceholder"), "Ann");
        Type(shell, Res("Account_Register_LastNamePlaceholder"), "Lee");
        Type(shell, Res("Account_Register_EmailPlaceholder"), email);
        Type(shell, Res("Account_Register_PasswordPlaceholder"), "short");
        Assert.Equal(new[] { Res("Account_EditProfile_InvalidPassword") }, await Run(vm.RegisterCommand.ExecuteAsync(null)));
        Type(shell, Res("Account_Register_PasswordPlaceholder"), "Secret-12");
        Assert.Equal(new[] { Res("Account_Register_IncorrectDataMessage") }, await Run(vm.RegisterCommand.ExecuteAsync(null))); // no country

        All(shell.CurrentPage).OfType<Picker>().Single().SelectedItem = vm.Countries.First(c => c.Culture == "SE");
        Assert.Empty(await Run(vm.RegisterCommand.ExecuteAsync(null)));
        Assert.True(vm.RegistrationSuccess);
        Assert.Equal("/Account/ConfirmEmail", new Uri(_store.LastMail(email).Link).LocalPath);
    }

    [Fact]
    public async Task Confirmation_link_as_launch_intent_confirms_on_the_login_page_and_signs_in()
    {
        Launch();
        var email = await Account(confirm: false);
        var shell = Launch(_store.LastMail(email).Link);
        var vm = await On<LoginPageViewModel>(shell);
        Assert.Contains(Res("Account_Login_AccountVerifiedMessage"), await Run(vm.StartupCommand.ExecutionTask));
        Assert.True(User.SignedIn);
        Assert.Equal(email, User.Email);
    }

    [Fact]
    public async Task Sign_in_alerts_a_wrong_password_then_the_menu_header_shows_the_user()
    {
        var shell = Launch();
        var email = await Account();
        await Header(shell).SignInCommand.ExecuteAsync(null);
        var vm = await On<LoginPageViewModel>(shell);
        Type(shell, Res("Account_Login_UsernameLabel"), email);
        Type(shell, Res("Account_Login_PasswordLabel"), "Wrong-123");
        Assert.Contains(Res("Account_Login_WrongCredentialsMessage"), await Run(vm.SignInCommand.ExecuteAsync(null)));
        Assert.False(User.SignedIn);

        Type(shell, Res("Account_Login_PasswordLabel"), "Secret-12");
        await Run(vm.SignInCommand.ExecuteAsync(null));
        Assert.True(User.SignedIn);
        Assert.Contains(All((Element)shell.FlyoutHeader).OfType<Label>(), l => l.Text == "Ann");
    }

    [Fact]
    public async Task Edit_profile_saves_names_photo_and_a_new_password()
    {
        var shell = Launch();
        var email = await Account(signIn: true);
        await Header(shell).EditProfileCommand.ExecuteAsync(null);
        var vm = await On<EditProfileViewModel>(shell);
        await vm.StartupCommand.ExecutionTask;
        Assert.Equal("Ann", vm.EditProfileModel.FirstName);
        Type(shell, Res("Account_EditProfile_FirstNamePlaceholder"), "Anna");
        Type(shell, Res("Account_EditProfile_LastNamePlaceholder"), "Berg");

        using (var photo = new SKBitmap(40, 30)) // the photo the phone's picker hands over
            File.WriteAllBytes(MediaPicker.PickedFile = Path.GetTempFileName() + ".png", photo.Encode(SKEncodedImageFormat.Png, 90).ToArray());
        vm.UploadImageCommand.Execute(null);
        await Until(() => vm.EditProfileModel.ImageUrl != null);

        Type(shell, Res("Account_EditProfile_CurrentPasswordPlaceholder"), "Secret-12");
        Type(shell, Res("Account_EditProfile_NewPasswordPlaceholder"), "Secret-34");
        Type(shell, Res("Account_EditProfile_RepeatPasswordPlaceholder"), "Secret-43");
        Assert.Equal(new[] { Res("Account_EditProfile_PasswordMismatch") }, await Run(vm.SaveCommand.ExecuteAsync(null)));
        Type(shell, Res("Account_EditProfile_RepeatPasswordPlaceholder"), "Secret-34");
        Assert.Empty(await Run(vm.SaveCommand.ExecuteAsync(null)));

        Assert.IsNotType<EditProfilePage>(shell.CurrentPage);
        var user = _store.FindUser(email);
        Assert.Equal(("Anna", "Berg"), (user.FirstName, user.LastName));
        Assert.NotNull(user.ImageUrl);
        Assert.True(_store.CheckPassword(user, "Secret-34"));
    }

    [Fact]
    public async Task Sign_out_from_the_menu_header_asks_first()
    {
        var shell = Launch();
        await Account(signIn: true);
        Assert.Equal(new[] { Res("LeftMenu_LogoutPopupMessage") }, await Run(Header(shell).SignOutCommand.ExecuteAsync(null), confirm: false));
        Assert.True(User.SignedIn);
        await Run(Header(shell).SignOutCommand.ExecuteAsync(null));
        Assert.True(User.NotSignedIn);
    }

    [Fact]
    public async Task Forgotten_password_is_reset_from_the_mailed_link_and_signs_in()
    {
        var shell = Launch();
        var email = await Account();
        await shell.GoToAsync(nameof(LoginPage));
        await (await On<LoginPageViewModel>(shell)).ForgotPasswordCommand.ExecuteAsync(null);
        var forgot = await On<ForgotPasswordPageViewModel>(shell);
        Type(shell, Res("Account_ForgotPassword_ResetPasswordEmailPlaceholder"), email);
        await Run(forgot.ResetPasswordCommand.ExecuteAsync(null));
        Assert.True(forgot.ResetPasswordSuccess);

        _activity.NewIntent(new Intent(Intent.ActionView, Android.Net.Uri.Parse(_store.LastMail(email).Link))); // opened while the app runs
        var reset = await On<ResetPasswordPageViewModel>(shell);
        Assert.Equal(email, reset.ResetEmail);
        Type(shell, Res("Account_ResetPassword_ResetPasswordPlaceholder"), "Secret-56");
        await Run(reset.ResetPasswordCommand.ExecuteAsync(null));
        Assert.True(reset.ResetPasswordSuccess);

        await reset.SignInButtonCommand.ExecuteAsync(null);
        var login = await On<LoginPageViewModel>(shell);
        Type(shell, Res("Account_Login_UsernameLabel"), email);
        Type(shell, Res("Account_Login_PasswordLabel"), "Secret-56");
        await Run(login.SignInCommand.ExecuteAsync(null));
        Assert.True(User.SignedIn);
    }

    [Fact]
    public async Task Premium_plan_leads_to_the_subscription_page_where_a_purchase_stays_unpaid()
    {
        var shell = Launch();
        await Account(signIn: true);
        await shell.GoToAsync(nameof(PremiumPlanPage));
        var plan = await On<PremiumPlanPageViewModel>(shell);
        Assert.DoesNotContain(All(shell.CurrentPage).OfType<Button>(), b => b.IsVisible && b.Text == Res("Account_PremiumPlan_SignInPremiumButton"));
        plan.RegisterCommand.Execute(null);

        var vm = await On<SubscriptionPageViewModel>(shell);
        await vm.StartupCommand.ExecutionTask;
        var buy = All(shell.CurrentPage).OfType<Button>().First(b => b.IsVisible && b.CommandParameter == vm.Subscriptions[0]);
        buy.SendClicked();
        await Until(() => ((IAsyncRelayCommand)buy.Command).ExecutionTask?.IsCompleted == true);

        Assert.IsType<SubscriptionPage>(shell.CurrentPage);
        Assert.False(User.ValidSubscription);
        Assert.Empty(await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription));
    }
}
