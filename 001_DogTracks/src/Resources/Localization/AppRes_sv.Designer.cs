namespace DogTracks.Resources.Localization {
    /// <summary>
    ///   En strongly-typed resursklass, för att leta upp lokaliserade strängar osv.
    /// </summary>
    // Den här klassen har automatiskt genererats av StronglyTypedResourceBuilder
    // -klassen via ett verktyg som t.ex. ResGen eller Visual Studio.
    // För att lägga till eller ta bort en medlem, redigera .ResX-filen och kör sedan
    // ResGen igen med /str, eller skapa projektet i Visual Studio.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Build.Tasks.StronglyTypedResourceBuilder", "15.1.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AppRes_sv {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppRes_sv() {
        }
        
        /// <summary>
        ///   Returnerar den cachade ResourceManager-instans som används av den här klassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DogTracks.Resources.Localization.AppRes.sv", typeof(AppRes_sv).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string Account_EditProfile_ChangePasswordLabel
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_ChangePasswordLabel", resourceCulture);
            }
        }

        internal static string Account_EditProfile_CurrentPasswordLabel
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_CurrentPasswordLabel", resourceCulture);
            }
        }

        internal static string Account_EditProfile_CurrentPasswordPlaceholder
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_CurrentPasswordPlaceholder", resourceCulture);
            }
        }

        internal static string Account_EditProfile_FirstNameLabel
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_FirstNameLabel", resourceCulture);
            }
        }

        internal static string Account_EditProfile_FirstNameMissing
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_FirstNameMissing", resourceCulture);
            }
        }

        internal static string Account_EditProfile_FirstNamePlaceholder
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_FirstNamePlaceholder", resourceCulture);
            }
        }

        internal static string Account_EditProfile_InvalidPassword
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_InvalidPassword", resourceCulture);
            }
        }

        internal static string Account_EditProfile_InvalidPasswordTitle
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_InvalidPasswordTitle", resourceCulture);
            }
        }

        internal static string Account_EditProfile_LastNameLabel
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_LastNameLabel", resourceCulture);
            }
        }

        internal static string Account_EditProfile_LastNameMissing
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_LastNameMissing", resourceCulture);
            }
        }

        internal static string Account_EditProfile_LastNamePlaceholder
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_LastNamePlaceholder", resourceCulture);
            }
        }

        internal static string Account_EditProfile_NewPasswordLabel
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_NewPasswordLabel", resourceCulture);
            }
        }

        internal static string Account_EditProfile_NewPasswordPlaceholder
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_NewPasswordPlaceholder", resourceCulture);
            }
        }

        internal static string Account_EditProfile_PageTitle
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_PageTitle", resourceCulture);
            }
        }

        internal static string Account_EditProfile_PasswordIncorrect
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_PasswordIncorrect", resourceCulture);
            }
        }

        internal static string Account_EditProfile_PasswordMismatch
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_PasswordMismatch", resourceCulture);
            }
        }

        internal static string Account_EditProfile_PasswordMissing
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_PasswordMissing", resourceCulture);
            }
        }

        internal static string Account_EditProfile_PasswordUpdateError
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_PasswordUpdateError", resourceCulture);
            }
        }

        internal static string Account_EditProfile_ProfileImageGalleryButton
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_ProfileImageGalleryButton", resourceCulture);
            }
        }

        internal static string Account_EditProfile_ProfileImagePhotoButton
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_ProfileImagePhotoButton", resourceCulture);
            }
        }

        internal static string Account_EditProfile_ProfileImageTitle
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_ProfileImageTitle", resourceCulture);
            }
        }

        internal static string Account_EditProfile_ProfileUpdateError
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_ProfileUpdateError", resourceCulture);
            }
        }

        internal static string Account_EditProfile_RepeatPasswordLabel
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_RepeatPasswordLabel", resourceCulture);
            }
        }

        internal static string Account_EditProfile_RepeatPasswordPlaceholder
        {
            get {
                return ResourceManager.GetString("Account_EditProfile_RepeatPasswordPlaceholder", resourceCulture);
            }
        }

        internal static string Account_ForgotPassword_PageTitle
        {
            get {
                return ResourceManager.GetString("Account_ForgotPassword_PageTitle", resourceCulture);
            }
        }

        internal static string Account_ForgotPassword_ResetPasswordButton
        {
            get {
                return ResourceManager.GetString("Account_ForgotPassword_ResetPasswordButton", resourceCulture);
            }
        }

        internal static string Account_ForgotPassword_ResetPasswordEmailPlaceholder
        {
            get {
                return ResourceManager.GetString("Account_ForgotPassword_ResetPasswordEmailPlaceholder", resourceCulture);
            }
        }

        internal static string Account_ForgotPassword_ResetPasswordLabel
        {
            get {
                return ResourceManager.GetString("Account_ForgotPassword_ResetPasswordLabel", resourceCulture);
            }
        }

        internal static string Account_ForgotPassword_SuccessMessageLabel
        {
            get {
                return ResourceManager.GetString("Account_ForgotPassword_SuccessMessageLabel", resourceCulture);
            }
        }

        internal static string Account_ForgotPassword_SuccessTitleLabel
        {
            get {
                return ResourceManager.GetString("Account_ForgotPassword_SuccessTitleLabel", resourceCulture);
            }
        }

        internal static string Account_Login_AccountBannedMessage
        {
            get {
                return ResourceManager.GetString("Account_Login_AccountBannedMessage", resourceCulture);
            }
        }

        internal static string Account_Login_AccountBannedTitle
        {
            get {
                return ResourceManager.GetString("Account_Login_AccountBannedTitle", resourceCulture);
            }
        }

        internal static string Account_Login_AccountVerifiedMessage
        {
            get {
                return ResourceManager.GetString("Account_Login_AccountVerifiedMessage", resourceCulture);
            }
        }

        internal static string Account_Login_AccountVerifiedTitle
        {
            get {
                return ResourceManager.GetString("Account_Login_AccountVerifiedTitle", resourceCulture);
            }
        }

        internal static string Account_Login_EmailAlreadyConfirmedMessage
        {
            get {
                return ResourceManager.GetString("Account_Login_EmailAlreadyConfirmedMessage", resourceCulture);
            }
        }

        internal static string Account_Login_EmailAlreadyConfirmedTitle
        {
            get {
                return ResourceManager.GetString("Account_Login_EmailAlreadyConfirmedTitle", resourceCulture);
            }
        }

        internal static string Account_Login_EmailNotConfirmedMessage
        {
            get {
                return ResourceManager.GetString("Account_Login_EmailNotConfirmedMessage", resourceCulture);
            }
        }

        internal static string Account_Login_EmailNotConfirmedTitle
        {
            get {
                return ResourceManager.GetString("Account_Login_EmailNotConfirmedTitle", resourceCulture);
            }
        }

        internal static string Account_Login_ForgotPasswordButton
        {
            get {
                return ResourceManager.GetString("Account_Login_ForgotPasswordButton", resourceCulture);
            }
        }

        internal static string Account_Login_PageTitle
        {
            get {
                return ResourceManager.GetString("Account_Login_PageTitle", resourceCulture);
            }
        }

        internal static string Account_Login_PasswordLabel
        {
            get {
                return ResourceManager.GetString("Account_Login_PasswordLabel", resourceCulture);
            }
        }

        internal static string Account_Login_RegisterAccountButton
        {
            get {
                return ResourceManager.GetString("Account_Login_RegisterAccountButton", resourceCulture);
            }
        }

        internal static string Account_Login_RegisterAccountMessageLabel
        {
            get {
                return ResourceManager.GetString("Account_Login_RegisterAccountMessageLabel", resourceCulture);
            }
        }

        internal static string Account_Login_RegisterAccountTitleLabel
        {
            get {
                return ResourceManager.GetString("Account_Login_RegisterAccountTitleLabel", resourceCulture);
            }
        }

        internal static string Account_Login_SignInButton
        {
            get {
                return ResourceManager.GetString("Account_Login_SignInButton", resourceCulture);
            }
        }

        internal static string Account_Login_SignInMessageLabel
        {
            get {
                return ResourceManager.GetString("Account_Login_SignInMessageLabel", resourceCulture);
            }
        }

        internal static string Account_Login_SignInTitleLabel
        {
            get {
                return ResourceManager.GetString("Account_Login_SignInTitleLabel", resourceCulture);
            }
        }

        internal static string Account_Login_UnsyncedTracksMessage
        {
            get {
                return ResourceManager.GetString("Account_Login_UnsyncedTracksMessage", resourceCulture);
            }
        }

        internal static string Account_Login_UnsyncedTracksTitle
        {
            get {
                return ResourceManager.GetString("Account_Login_UnsyncedTracksTitle", resourceCulture);
            }
        }

        internal static string Account_Login_UsernameLabel
        {
            get {
                return ResourceManager.GetString("Account_Login_UsernameLabel", resourceCulture);
            }
        }

        internal static string Account_Login_WrongCredentialsMessage
        {
            get {
                return ResourceManager.GetString("Account_Login_WrongCredentialsMessage", resourceCulture);
            }
        }

        internal static string Account_Login_WrongCredentialsTitle
        {
            get {
                return ResourceManager.GetString("Account_Login_WrongCredentialsTitle", resourceCulture);
            }
        }

        internal static string Account_PremiumPlan_BuyPremiumButton
        {
            get {
                return ResourceManager.GetString("Account_PremiumPlan_BuyPremiumButton", resourceCulture);
            }
        }

        internal static string Account_PremiumPlan_CancelPremiumButton
        {
            get {
                return ResourceManager.GetString("Account_PremiumPlan_CancelPremiumButton", resourceCulture);
            }
        }

        internal static string Account_PremiumPlan_PremiumFeatureTextLabel
        {
            get {
                return ResourceManager.GetString("Account_PremiumPlan_PremiumFeatureTextLabel", resourceCulture);
            }
        }

        internal static string Account_PremiumPlan_PremiumFeatureTitleLabel
        {
            get {
                return ResourceManager.GetString("Account_PremiumPlan_PremiumFeatureTitleLabel", resourceCulture);
            }
        }

        internal static string Account_PremiumPlan_PremiumFeatureUsp1Label
        {
            get {
                return ResourceManager.GetString("Account_PremiumPlan_PremiumFeatureUsp1Label", resourceCulture);
            }
        }

        internal static string Account_PremiumPlan_PremiumFeatureUsp2Label
        {
            get {
                return ResourceManager.GetString("Account_PremiumPlan_PremiumFeatureUsp2Label", resourceCulture);
            }
        }

        internal static string Account_PremiumPlan_PremiumFeatureUsp3Label
        {
            get {
                return ResourceManager.GetString("Account_PremiumPlan_PremiumFeatureUsp3Label", resourceCulture);
            }
        }

        internal static string Account_PremiumPlan_PremiumFeatureUsp4Label
        {
            get {
                return ResourceManager.GetString("Account_PremiumPlan_PremiumFeatureUsp4Label", resourceCulture);
            }
        }

        internal static string Account_PremiumPlan_PremiumFeatureUsp5Label
        {
            get {
                return ResourceManager.GetString("Account_PremiumPlan_PremiumFeatureUsp5Label", resourceCulture);
            }
        }

        internal static string Account_PremiumPlan_PremiumFeatureUsp6Label
        {
            get {
                return ResourceManager.GetString("Account_PremiumPlan_PremiumFeatureUsp6Label", resourceCulture);
            }
        }

        internal static string Account_PremiumPlan_SignInPremiumOr
        {
            get {
                return ResourceManager.GetString("Account_PremiumPlan_SignInPremiumOr", resourceCulture);
            }
        }

        internal static string Account_PremiumPlan_SignInPremiumButton
        {
            get {
                return ResourceManager.GetString("Account_PremiumPlan_SignInPremiumButton", resourceCulture);
            }
        }

        internal static string Account_Register_CouldNotOpenEmailAppMessage
        {
            get {
                return ResourceManager.GetString("Account_Register_CouldNotOpenEmailAppMessage", resourceCulture);
            }
        }

        internal static string Account_Register_CouldNotOpenEmailAppTitle
        {
            get {
                return ResourceManager.GetString("Account_Register_CouldNotOpenEmailAppTitle", resourceCulture);
            }
        }

        internal static string Account_Register_EmailPlaceholder
        {
            get {
                return ResourceManager.GetString("Account_Register_EmailPlaceholder", resourceCulture);
            }
        }

        internal static string Account_Register_FirstNamePlaceholder
        {
            get {
                return ResourceManager.GetString("Account_Register_FirstNamePlaceholder", resourceCulture);
            }
        }

        internal static string Account_Register_IncorrectDataMessage
        {
            get {
                return ResourceManager.GetString("Account_Register_IncorrectDataMessage", resourceCulture);
            }
        }

        internal static string Account_Register_IncorrectDataTitle
        {
            get {
                return ResourceManager.GetString("Account_Register_IncorrectDataTitle", resourceCulture);
            }
        }

        internal static string Account_Register_LastNamePlaceholder
        {
            get {
                return ResourceManager.GetString("Account_Register_LastNamePlaceholder", resourceCulture);
            }
        }

        internal static string Account_Register_PageTitle
        {
            get {
                return ResourceManager.GetString("Account_Register_PageTitle", resourceCulture);
            }
        }

        internal static string Account_Register_PasswordPlaceholder
        {
            get {
                return ResourceManager.GetString("Account_Register_PasswordPlaceholder", resourceCulture);
            }
        }

        internal static string Account_Register_RegisterButton
        {
            get {
                return ResourceManager.GetString("Account_Register_RegisterButton", resourceCulture);
            }
        }

        internal static string Account_Register_RegisterSuccessButton
        {
            get {
                return ResourceManager.GetString("Account_Register_RegisterSuccessButton", resourceCulture);
            }
        }

        internal static string Account_Register_RegisterSuccessMessage1
        {
            get {
                return ResourceManager.GetString("Account_Register_RegisterSuccessMessage1", resourceCulture);
            }
        }

        internal static string Account_Register_RegisterSuccessMessage2
        {
            get {
                return ResourceManager.GetString("Account_Register_RegisterSuccessMessage2", resourceCulture);
            }
        }

        internal static string Account_Register_RegisterSuccessTitle
        {
            get {
                return ResourceManager.GetString("Account_Register_RegisterSuccessTitle", resourceCulture);
            }
        }

        internal static string Account_Register_SelectCountryPickerTitle
        {
            get {
                return ResourceManager.GetString("Account_Register_SelectCountryPickerTitle", resourceCulture);
            }
        }

        internal static string Account_Register_SignInLabel
        {
            get {
                return ResourceManager.GetString("Account_Register_SignInLabel", resourceCulture);
            }
        }

        internal static string Account_ResetPassword_IncorrectDataMessage
        {
            get {
                return ResourceManager.GetString("Account_ResetPassword_IncorrectDataMessage", resourceCulture);
            }
        }

        internal static string Account_ResetPassword_IncorrectDataTitle
        {
            get {
                return ResourceManager.GetString("Account_ResetPassword_IncorrectDataTitle", resourceCulture);
            }
        }

        internal static string Account_ResetPassword_InvalidTokenMessageLabel
        {
            get {
                return ResourceManager.GetString("Account_ResetPassword_InvalidTokenMessageLabel", resourceCulture);
            }
        }

        internal static string Account_ResetPassword_InvalidTokenTitleLabel
        {
            get {
                return ResourceManager.GetString("Account_ResetPassword_InvalidTokenTitleLabel", resourceCulture);
            }
        }

        internal static string Account_ResetPassword_PageTitle
        {
            get {
                return ResourceManager.GetString("Account_ResetPassword_PageTitle", resourceCulture);
            }
        }

        internal static string Account_ResetPassword_ResetEmailPlaceholder
        {
            get {
                return ResourceManager.GetString("Account_ResetPassword_ResetEmailPlaceholder", resourceCulture);
            }
        }

        internal static string Account_ResetPassword_ResetPasswordButton
        {
            get {
                return ResourceManager.GetString("Account_ResetPassword_ResetPasswordButton", resourceCulture);
            }
        }

        internal static string Account_ResetPassword_ResetPasswordPlaceholder
        {
            get {
                return ResourceManager.GetString("Account_ResetPassword_ResetPasswordPlaceholder", resourceCulture);
            }
        }

        internal static string Account_ResetPassword_ResetSuccessMessage
        {
            get {
                return ResourceManager.GetString("Account_ResetPassword_ResetSuccessMessage", resourceCulture);
            }
        }

        internal static string Account_ResetPassword_ResetSuccessTitle
        {
            get {
                return ResourceManager.GetString("Account_ResetPassword_ResetSuccessTitle", resourceCulture);
            }
        }

        internal static string Account_Subscription_CancelTrial
        {
            get {
                return ResourceManager.GetString("Account_Subscription_CancelTrial", resourceCulture);
            }
        }

        internal static string Account_Subscription_Day
        {
            get {
                return ResourceManager.GetString("Account_Subscription_Day", resourceCulture);
            }
        }

        internal static string Account_Subscription_Days
        {
            get {
                return ResourceManager.GetString("Account_Subscription_Days", resourceCulture);
            }
        }

        internal static string Account_Subscription_ExpiredMessage
        {
            get {
                return ResourceManager.GetString("Account_Subscription_ExpiredMessage", resourceCulture);
            }
        }

        internal static string Account_Subscription_ExpiredTitle
        {
            get {
                return ResourceManager.GetString("Account_Subscription_ExpiredTitle", resourceCulture);
            }
        }

        internal static string Account_Subscription_Free_Trial
        {
            get {
                return ResourceManager.GetString("Account_Subscription_Free_Trial", resourceCulture);
            }
        }

        internal static string Account_Subscription_Month
        {
            get {
                return ResourceManager.GetString("Account_Subscription_Month", resourceCulture);
            }
        }

        internal static string Account_Subscription_Months
        {
            get {
                return ResourceManager.GetString("Account_Subscription_Months", resourceCulture);
            }
        }

        internal static string Account_Subscription_NotSignedInMessage
        {
            get {
                return ResourceManager.GetString("Account_Subscription_NotSignedInMessage", resourceCulture);
            }
        }

        internal static string Account_Subscription_NotSignedInTitle
        {
            get {
                return ResourceManager.GetString("Account_Subscription_NotSignedInTitle", resourceCulture);
            }
        }

        internal static string Account_Subscription_SelectSubscriptionLabel
        {
            get {
                return ResourceManager.GetString("Account_Subscription_SelectSubscriptionLabel", resourceCulture);
            }
        }

        internal static string Account_Subscription_SignMeOutButton
        {
            get {
                return ResourceManager.GetString("Account_Subscription_SignMeOutButton", resourceCulture);
            }
        }

        internal static string Account_Subscription_SubscriptionDescriptionLabel
        {
            get {
                return ResourceManager.GetString("Account_Subscription_SubscriptionDescriptionLabel", resourceCulture);
            }
        }

        internal static string Account_Subscription_SubscriptionTitleLabel
        {
            get {
                return ResourceManager.GetString("Account_Subscription_SubscriptionTitleLabel", resourceCulture);
            }
        }

        internal static string Account_Subscription_SubscriptionUspLabel
        {
            get {
                return ResourceManager.GetString("Account_Subscription_SubscriptionUspLabel", resourceCulture);
            }
        }

        internal static string Account_Subscription_TakeMeBackButton
        {
            get {
                return ResourceManager.GetString("Account_Subscription_TakeMeBackButton", resourceCulture);
            }
        }

        internal static string Account_Subscription_Week
        {
            get {
                return ResourceManager.GetString("Account_Subscription_Week", resourceCulture);
            }
        }

        internal static string Account_Subscription_Weeks
        {
            get {
                return ResourceManager.GetString("Account_Subscription_Weeks", resourceCulture);
            }
        }

        internal static string Account_Subscription_X_For
        {
            get {
                return ResourceManager.GetString("Account_Subscription_X_For", resourceCulture);
            }
        }

        internal static string Account_Subscription_Year
        {
            get {
                return ResourceManager.GetString("Account_Subscription_Year", resourceCulture);
            }
        }

        internal static string Account_Subscription_Years
        {
            get {
                return ResourceManager.GetString("Account_Subscription_Years", resourceCulture);
            }
        }

        internal static string Account_Subscription_YouSave
        {
            get {
                return ResourceManager.GetString("Account_Subscription_YouSave", resourceCulture);
            }
        }

        internal static string Account_Subscription_YouSaveLabel1
        {
            get {
                return ResourceManager.GetString("Account_Subscription_YouSaveLabel1", resourceCulture);
            }
        }

        internal static string Account_Subscription_YouSaveLabel2
        {
            get {
                return ResourceManager.GetString("Account_Subscription_YouSaveLabel2", resourceCulture);
            }
        }

        internal static string AppShell_FeedTracksTab
        {
            get {
                return ResourceManager.GetString("AppShell_FeedTracksTab", resourceCulture);
            }
        }

        internal static string AppShell_LaidTracksTab
        {
            get {
                return ResourceManager.GetString("AppShell_LaidTracksTab", resourceCulture);
            }
        }

        internal static string AppShell_MyTracksTab
        {
            get {
                return ResourceManager.GetString("AppShell_MyTracksTab", resourceCulture);
            }
        }

        internal static string AudioAlert_MarkerFound
        {
            get {
                return ResourceManager.GetString("AudioAlert_MarkerFound", resourceCulture);
            }
        }

        internal static string AudioAlert_RecordingResumed
        {
            get {
                return ResourceManager.GetString("AudioAlert_RecordingResumed", resourceCulture);
            }
        }

        internal static string AudioAlert_RecordingStarted
        {
            get {
                return ResourceManager.GetString("AudioAlert_RecordingStarted", resourceCulture);
            }
        }

        internal static string AudioAlert_RecordingStopped
        {
            get {
                return ResourceManager.GetString("AudioAlert_RecordingStopped", resourceCulture);
            }
        }

        internal static string BackgroundPolicy_Text
        {
            get {
                return ResourceManager.GetString("BackgroundPolicy_Text", resourceCulture);
            }
        }

        internal static string BackgroundPolicy_Title
        {
            get {
                return ResourceManager.GetString("BackgroundPolicy_Title", resourceCulture);
            }
        }

        internal static string BackgroundSettings_Battery_Text
        {
            get {
                return ResourceManager.GetString("BackgroundSettings_Battery_Text", resourceCulture);
            }
        }

        internal static string BackgroundSettings_Battery_Title
        {
            get {
                return ResourceManager.GetString("BackgroundSettings_Battery_Title", resourceCulture);
            }
        }

        internal static string BackgroundSettings_FixButton
        {
            get {
                return ResourceManager.GetString("BackgroundSettings_FixButton", resourceCulture);
            }
        }

        internal static string BackgroundSettings_IgnoreButton
        {
            get {
                return ResourceManager.GetString("BackgroundSettings_IgnoreButton", resourceCulture);
            }
        }

        internal static string BackgroundSettings_Location_Text
        {
            get {
                return ResourceManager.GetString("BackgroundSettings_Location_Text", resourceCulture);
            }
        }

        internal static string BackgroundSettings_Location_Title
        {
            get {
                return ResourceManager.GetString("BackgroundSettings_Location_Title", resourceCulture);
            }
        }

        internal static string BackgroundSettings_Text
        {
            get {
                return ResourceManager.GetString("BackgroundSettings_Text", resourceCulture);
            }
        }

        internal static string BackgroundSettings_Title
        {
            get {
                return ResourceManager.GetString("BackgroundSettings_Title", resourceCulture);
            }
        }

        internal static string Converter_CommentLabel
        {
            get {
                return ResourceManager.GetString("Converter_CommentLabel", resourceCulture);
            }
        }

        internal static string Converter_CommentsLabel
        {
            get {
                return ResourceManager.GetString("Converter_CommentsLabel", resourceCulture);
            }
        }

        internal static string Converter_LikeLabel
        {
            get {
                return ResourceManager.GetString("Converter_LikeLabel", resourceCulture);
            }
        }

        internal static string Converter_LikesLabel
        {
            get {
                return ResourceManager.GetString("Converter_LikesLabel", resourceCulture);
            }
        }

        internal static string Core_BackButton
        {
            get {
                return ResourceManager.GetString("Core_BackButton", resourceCulture);
            }
        }

        internal static string Core_CancelButton
        {
            get {
                return ResourceManager.GetString("Core_CancelButton", resourceCulture);
            }
        }

        internal static string Core_CloseButton
        {
            get {
                return ResourceManager.GetString("Core_CloseButton", resourceCulture);
            }
        }

        internal static string Core_DeleteButton
        {
            get {
                return ResourceManager.GetString("Core_DeleteButton", resourceCulture);
            }
        }

        internal static string Core_DontShowAgain
        {
            get {
                return ResourceManager.GetString("Core_DontShowAgain", resourceCulture);
            }
        }

        internal static string Core_ErrorMessageLabel
        {
            get {
                return ResourceManager.GetString("Core_ErrorMessageLabel", resourceCulture);
            }
        }

        internal static string Core_ErrorTitleLabel
        {
            get {
                return ResourceManager.GetString("Core_ErrorTitleLabel", resourceCulture);
            }
        }

        internal static string Core_NextButton
        {
            get {
                return ResourceManager.GetString("Core_NextButton", resourceCulture);
            }
        }

        internal static string Core_NoButton
        {
            get {
                return ResourceManager.GetString("Core_NoButton", resourceCulture);
            }
        }

        internal static string Core_OkButton
        {
            get {
                return ResourceManager.GetString("Core_OkButton", resourceCulture);
            }
        }

        internal static string Core_PrevButton
        {
            get {
                return ResourceManager.GetString("Core_PrevButton", resourceCulture);
            }
        }

        internal static string Core_RetryButton
        {
            get {
                return ResourceManager.GetString("Core_RetryButton", resourceCulture);
            }
        }

        internal static string Core_SaveButton
        {
            get {
                return ResourceManager.GetString("Core_SaveButton", resourceCulture);
            }
        }

        internal static string Core_SubmitButton
        {
            get {
                return ResourceManager.GetString("Core_SubmitButton", resourceCulture);
            }
        }

        internal static string Core_UpdateButton
        {
            get {
                return ResourceManager.GetString("Core_UpdateButton", resourceCulture);
            }
        }

        internal static string Core_YesButton
        {
            get {
                return ResourceManager.GetString("Core_YesButton", resourceCulture);
            }
        }

        internal static string Date_Day
        {
            get {
                return ResourceManager.GetString("Date_Day", resourceCulture);
            }
        }

        internal static string Date_DayShort
        {
            get {
                return ResourceManager.GetString("Date_DayShort", resourceCulture);
            }
        }

        internal static string Date_Hour
        {
            get {
                return ResourceManager.GetString("Date_Hour", resourceCulture);
            }
        }

        internal static string Date_HourShort
        {
            get {
                return ResourceManager.GetString("Date_HourShort", resourceCulture);
            }
        }

        internal static string Date_Minute
        {
            get {
                return ResourceManager.GetString("Date_Minute", resourceCulture);
            }
        }

        internal static string Date_MinuteShort
        {
            get {
                return ResourceManager.GetString("Date_MinuteShort", resourceCulture);
            }
        }

        internal static string Date_Second
        {
            get {
                return ResourceManager.GetString("Date_Second", resourceCulture);
            }
        }

        internal static string Date_SecondShort
        {
            get {
                return ResourceManager.GetString("Date_SecondShort", resourceCulture);
            }
        }

        internal static string DogEdit_AlertDeleteDogMessage
        {
            get {
                return ResourceManager.GetString("DogEdit_AlertDeleteDogMessage", resourceCulture);
            }
        }

        internal static string DogEdit_AlertDeleteDogTitle
        {
            get {
                return ResourceManager.GetString("DogEdit_AlertDeleteDogTitle", resourceCulture);
            }
        }

        internal static string DogEdit_AlertDogNameMissingMessage
        {
            get {
                return ResourceManager.GetString("DogEdit_AlertDogNameMissingMessage", resourceCulture);
            }
        }

        internal static string DogEdit_AlertDogNameMissingTitle
        {
            get {
                return ResourceManager.GetString("DogEdit_AlertDogNameMissingTitle", resourceCulture);
            }
        }

        internal static string DogEdit_AverageLengthLabel
        {
            get {
                return ResourceManager.GetString("DogEdit_AverageLengthLabel", resourceCulture);
            }
        }

        internal static string DogEdit_AverageTimeLabel
        {
            get {
                return ResourceManager.GetString("DogEdit_AverageTimeLabel", resourceCulture);
            }
        }

        internal static string DogEdit_AvgFlagsFoundLabel
        {
            get {
                return ResourceManager.GetString("DogEdit_AvgFlagsFoundLabel", resourceCulture);
            }
        }

        internal static string DogEdit_AvgFlagsLabel
        {
            get {
                return ResourceManager.GetString("DogEdit_AvgFlagsLabel", resourceCulture);
            }
        }

        internal static string DogEdit_DogNameLabel
        {
            get {
                return ResourceManager.GetString("DogEdit_DogNameLabel", resourceCulture);
            }
        }

        internal static string DogEdit_DogNamePlaceholder
        {
            get {
                return ResourceManager.GetString("DogEdit_DogNamePlaceholder", resourceCulture);
            }
        }

        internal static string DogEdit_FoundFlagsLabel
        {
            get {
                return ResourceManager.GetString("DogEdit_FoundFlagsLabel", resourceCulture);
            }
        }

        internal static string DogEdit_StatisticsLabel
        {
            get {
                return ResourceManager.GetString("DogEdit_StatisticsLabel", resourceCulture);
            }
        }

        internal static string DogEdit_TotalFlagsLabel
        {
            get {
                return ResourceManager.GetString("DogEdit_TotalFlagsLabel", resourceCulture);
            }
        }

        internal static string DogEdit_TotalLengthLabel
        {
            get {
                return ResourceManager.GetString("DogEdit_TotalLengthLabel", resourceCulture);
            }
        }

        internal static string DogEdit_TotalNofTracksLabel
        {
            get {
                return ResourceManager.GetString("DogEdit_TotalNofTracksLabel", resourceCulture);
            }
        }

        internal static string DogEdit_TotalTimeLabel
        {
            get {
                return ResourceManager.GetString("DogEdit_TotalTimeLabel", resourceCulture);
            }
        }

        internal static string DogEdit_UpdateDogImageGalleryButton
        {
            get {
                return ResourceManager.GetString("DogEdit_UpdateDogImageGalleryButton", resourceCulture);
            }
        }

        internal static string DogEdit_UpdateDogImageLabel
        {
            get {
                return ResourceManager.GetString("DogEdit_UpdateDogImageLabel", resourceCulture);
            }
        }

        internal static string DogEdit_UpdateDogImagePhotoButton
        {
            get {
                return ResourceManager.GetString("DogEdit_UpdateDogImagePhotoButton", resourceCulture);
            }
        }

        internal static string DogList_NoDogsMessageLabel
        {
            get {
                return ResourceManager.GetString("DogList_NoDogsMessageLabel", resourceCulture);
            }
        }

        internal static string DogList_NoDogsTitleLabel
        {
            get {
                return ResourceManager.GetString("DogList_NoDogsTitleLabel", resourceCulture);
            }
        }

        internal static string DogList_PageTitle
        {
            get {
                return ResourceManager.GetString("DogList_PageTitle", resourceCulture);
            }
        }

        internal static string ErrorControl_CloseLabel
        {
            get {
                return ResourceManager.GetString("ErrorControl_CloseLabel", resourceCulture);
            }
        }

        internal static string ErrorControl_SomethingWentWrongLabel
        {
            get {
                return ResourceManager.GetString("ErrorControl_SomethingWentWrongLabel", resourceCulture);
            }
        }

        internal static string ErrorControl_TryRepeatLabel
        {
            get {
                return ResourceManager.GetString("ErrorControl_TryRepeatLabel", resourceCulture);
            }
        }

        internal static string EventList_
        {
            get {
                return ResourceManager.GetString("EventList_", resourceCulture);
            }
        }

        internal static string EventList_CommentOnTrack
        {
            get {
                return ResourceManager.GetString("EventList_CommentOnTrack", resourceCulture);
            }
        }

        internal static string EventList_FriendRequestAccept
        {
            get {
                return ResourceManager.GetString("EventList_FriendRequestAccept", resourceCulture);
            }
        }

        internal static string EventList_FriendTrackLike
        {
            get {
                return ResourceManager.GetString("EventList_FriendTrackLike", resourceCulture);
            }
        }

        internal static string EventList_NewFriendRequest
        {
            get {
                return ResourceManager.GetString("EventList_NewFriendRequest", resourceCulture);
            }
        }

        internal static string EventList_NoEventsMessage
        {
            get {
                return ResourceManager.GetString("EventList_NoEventsMessage", resourceCulture);
            }
        }

        internal static string EventList_NoEventsTitle
        {
            get {
                return ResourceManager.GetString("EventList_NoEventsTitle", resourceCulture);
            }
        }

        internal static string EventList_PageTitle
        {
            get {
                return ResourceManager.GetString("EventList_PageTitle", resourceCulture);
            }
        }

        internal static string ForegroundService_Title
        {
            get {
                return ResourceManager.GetString("ForegroundService_Title", resourceCulture);
            }
        }

        internal static string FriendList_YourFriendsSearchTitleLabel
        {
            get {
                return ResourceManager.GetString("FriendList_YourFriendsSearchTitleLabel", resourceCulture);
            }
        }

        internal static string FriendList_YourFriendsTitleLabel
        {
            get {
                return ResourceManager.GetString("FriendList_YourFriendsTitleLabel", resourceCulture);
            }
        }

        internal static string FriendsList_AcceptRequestButton
        {
            get {
                return ResourceManager.GetString("FriendsList_AcceptRequestButton", resourceCulture);
            }
        }

        internal static string FriendsList_FollowButton
        {
            get {
                return ResourceManager.GetString("FriendsList_FollowButton", resourceCulture);
            }
        }

        internal static string FriendsList_NoFriendsMessageLabel
        {
            get {
                return ResourceManager.GetString("FriendsList_NoFriendsMessageLabel", resourceCulture);
            }
        }

        internal static string FriendsList_NoFriendsTitleLabel
        {
            get {
                return ResourceManager.GetString("FriendsList_NoFriendsTitleLabel", resourceCulture);
            }
        }

        internal static string FriendsList_NoResultMessageLabel
        {
            get {
                return ResourceManager.GetString("FriendsList_NoResultMessageLabel", resourceCulture);
            }
        }

        internal static string FriendsList_NoResultTitleLabel
        {
            get {
                return ResourceManager.GetString("FriendsList_NoResultTitleLabel", resourceCulture);
            }
        }

        internal static string FriendsList_PageTitle
        {
            get {
                return ResourceManager.GetString("FriendsList_PageTitle", resourceCulture);
            }
        }

        internal static string FriendsList_RejectRequestButton
        {
            get {
                return ResourceManager.GetString("FriendsList_RejectRequestButton", resourceCulture);
            }
        }

        internal static string FriendsList_SearchFriendsPlaceholder
        {
            get {
                return ResourceManager.GetString("FriendsList_SearchFriendsPlaceholder", resourceCulture);
            }
        }

        internal static string FriendsList_SentRequestButton
        {
            get {
                return ResourceManager.GetString("FriendsList_SentRequestButton", resourceCulture);
            }
        }

        internal static string FriendsList_UnFollowButton
        {
            get {
                return ResourceManager.GetString("FriendsList_UnFollowButton", resourceCulture);
            }
        }

        internal static string General_DistanceUnitMeter
        {
            get {
                return ResourceManager.GetString("General_DistanceUnitMeter", resourceCulture);
            }
        }

        internal static string General_DistanceUnitMeterLong
        {
            get {
                return ResourceManager.GetString("General_DistanceUnitMeterLong", resourceCulture);
            }
        }

        internal static string General_DistanceUnitPaces
        {
            get {
                return ResourceManager.GetString("General_DistanceUnitPaces", resourceCulture);
            }
        }

        internal static string General_DistanceUnitPacesLong
        {
            get {
                return ResourceManager.GetString("General_DistanceUnitPacesLong", resourceCulture);
            }
        }

        internal static string General_DistanceUnitYard
        {
            get {
                return ResourceManager.GetString("General_DistanceUnitYard", resourceCulture);
            }
        }

        internal static string General_DistanceUnitYardLong
        {
            get {
                return ResourceManager.GetString("General_DistanceUnitYardLong", resourceCulture);
            }
        }

        internal static string GpsAllocationPopup_AccuracyLabel
        {
            get {
                return ResourceManager.GetString("GpsAllocationPopup_AccuracyLabel", resourceCulture);
            }
        }

        internal static string GpsAllocationPopup_ClosePopupButton
        {
            get {
                return ResourceManager.GetString("GpsAllocationPopup_ClosePopupButton", resourceCulture);
            }
        }

        internal static string GpsAllocationPopup_ContinueButton
        {
            get {
                return ResourceManager.GetString("GpsAllocationPopup_ContinueButton", resourceCulture);
            }
        }

        internal static string GpsAllocationPopup_LocatingGpsMessageLabel
        {
            get {
                return ResourceManager.GetString("GpsAllocationPopup_LocatingGpsMessageLabel", resourceCulture);
            }
        }

        internal static string GpsAllocationPopup_LocatingGpsTitleLabel
        {
            get {
                return ResourceManager.GetString("GpsAllocationPopup_LocatingGpsTitleLabel", resourceCulture);
            }
        }

        internal static string GpsAllocationPopup_NoGpsSignalMessage
        {
            get {
                return ResourceManager.GetString("GpsAllocationPopup_NoGpsSignalMessage", resourceCulture);
            }
        }

        internal static string GpsAllocationPopup_NoGpsSignalTitle
        {
            get {
                return ResourceManager.GetString("GpsAllocationPopup_NoGpsSignalTitle", resourceCulture);
            }
        }

        internal static string GpsAllocationPopup_PoorGpsSignalMessage
        {
            get {
                return ResourceManager.GetString("GpsAllocationPopup_PoorGpsSignalMessage", resourceCulture);
            }
        }

        internal static string GpsAllocationPopup_PoorGpsSignalTitle
        {
            get {
                return ResourceManager.GetString("GpsAllocationPopup_PoorGpsSignalTitle", resourceCulture);
            }
        }

        internal static string GpsStatusControl_CalculatingLabel
        {
            get {
                return ResourceManager.GetString("GpsStatusControl_CalculatingLabel", resourceCulture);
            }
        }

        internal static string LeftMenu_DogsTitle
        {
            get {
                return ResourceManager.GetString("LeftMenu_DogsTitle", resourceCulture);
            }
        }

        internal static string LeftMenu_FaqTitle
        {
            get {
                return ResourceManager.GetString("LeftMenu_FaqTitle", resourceCulture);
            }
        }

        internal static string LeftMenu_FaqUrl
        {
            get {
                return ResourceManager.GetString("LeftMenu_FaqUrl", resourceCulture);
            }
        }

        internal static string LeftMenu_FriendsTitle
        {
            get {
                return ResourceManager.GetString("LeftMenu_FriendsTitle", resourceCulture);
            }
        }

        internal static string LeftMenu_LoggedInAsLabel
        {
            get {
                return ResourceManager.GetString("LeftMenu_LoggedInAsLabel", resourceCulture);
            }
        }

        internal static string LeftMenu_LogoutButton
        {
            get {
                return ResourceManager.GetString("LeftMenu_LogoutButton", resourceCulture);
            }
        }

        internal static string LeftMenu_LogoutPopupMessage
        {
            get {
                return ResourceManager.GetString("LeftMenu_LogoutPopupMessage", resourceCulture);
            }
        }

        internal static string LeftMenu_LogoutPopupTitle
        {
            get {
                return ResourceManager.GetString("LeftMenu_LogoutPopupTitle", resourceCulture);
            }
        }

        internal static string LeftMenu_LogOutTitle
        {
            get {
                return ResourceManager.GetString("LeftMenu_LogOutTitle", resourceCulture);
            }
        }

        internal static string LeftMenu_PrivacyPolicyTitle
        {
            get {
                return ResourceManager.GetString("LeftMenu_PrivacyPolicyTitle", resourceCulture);
            }
        }

        internal static string LeftMenu_PrivacyPolicyUrl
        {
            get {
                return ResourceManager.GetString("LeftMenu_PrivacyPolicyUrl", resourceCulture);
            }
        }

        internal static string LeftMenu_SettingsTitle
        {
            get {
                return ResourceManager.GetString("LeftMenu_SettingsTitle", resourceCulture);
            }
        }

        internal static string LeftMenu_SignInButton
        {
            get {
                return ResourceManager.GetString("LeftMenu_SignInButton", resourceCulture);
            }
        }

        internal static string LeftMenu_SignInHeader
        {
            get {
                return ResourceManager.GetString("LeftMenu_SignInHeader", resourceCulture);
            }
        }

        internal static string LeftMenu_SignInMessage
        {
            get {
                return ResourceManager.GetString("LeftMenu_SignInMessage", resourceCulture);
            }
        }

        internal static string LeftMenu_WebTitle
        {
            get {
                return ResourceManager.GetString("LeftMenu_WebTitle", resourceCulture);
            }
        }

        internal static string LeftMenu_WebUrl
        {
            get {
                return ResourceManager.GetString("LeftMenu_WebUrl", resourceCulture);
            }
        }

        internal static string LocationService_PermissionSettingsButtonIgnore
        {
            get {
                return ResourceManager.GetString("LocationService_PermissionSettingsButtonIgnore", resourceCulture);
            }
        }

        internal static string LocationService_PermissionSettingsButtonOpen
        {
            get {
                return ResourceManager.GetString("LocationService_PermissionSettingsButtonOpen", resourceCulture);
            }
        }

        internal static string LocationService_PermissionSettingsMessage
        {
            get {
                return ResourceManager.GetString("LocationService_PermissionSettingsMessage", resourceCulture);
            }
        }

        internal static string LocationService_PermissionSettingsTitle
        {
            get {
                return ResourceManager.GetString("LocationService_PermissionSettingsTitle", resourceCulture);
            }
        }

        internal static string Menu_PrivacyPolicyUrl
        {
            get {
                return ResourceManager.GetString("Menu_PrivacyPolicyUrl", resourceCulture);
            }
        }

        internal static string PremiumControl_LoginButton
        {
            get {
                return ResourceManager.GetString("PremiumControl_LoginButton", resourceCulture);
            }
        }

        internal static string PremiumControl_LoginMessage
        {
            get {
                return ResourceManager.GetString("PremiumControl_LoginMessage", resourceCulture);
            }
        }

        internal static string PremiumControl_LoginTitle
        {
            get {
                return ResourceManager.GetString("PremiumControl_LoginTitle", resourceCulture);
            }
        }

        internal static string PremiumControl_SubscriptionButton
        {
            get {
                return ResourceManager.GetString("PremiumControl_SubscriptionButton", resourceCulture);
            }
        }

        internal static string PremiumControl_SubscriptionMessage
        {
            get {
                return ResourceManager.GetString("PremiumControl_SubscriptionMessage", resourceCulture);
            }
        }

        internal static string PremiumControl_SubscriptionTitle
        {
            get {
                return ResourceManager.GetString("PremiumControl_SubscriptionTitle", resourceCulture);
            }
        }

        internal static string ReviewPopup_FeedbackTitle
        {
            get {
                return ResourceManager.GetString("ReviewPopup_FeedbackTitle", resourceCulture);
            }
        }

        internal static string ReviewPopup_NoButton
        {
            get {
                return ResourceManager.GetString("ReviewPopup_NoButton", resourceCulture);
            }
        }

        internal static string ReviewPopup_NotYetButton
        {
            get {
                return ResourceManager.GetString("ReviewPopup_NotYetButton", resourceCulture);
            }
        }

        internal static string ReviewPopup_SureButton
        {
            get {
                return ResourceManager.GetString("ReviewPopup_SureButton", resourceCulture);
            }
        }

        internal static string ReviewPopup_Title
        {
            get {
                return ResourceManager.GetString("ReviewPopup_Title", resourceCulture);
            }
        }

        internal static string ReviewPopup_YesButton
        {
            get {
                return ResourceManager.GetString("ReviewPopup_YesButton", resourceCulture);
            }
        }

        internal static string Settings_AccountCredentialsRequiredMessage
        {
            get {
                return ResourceManager.GetString("Settings_AccountCredentialsRequiredMessage", resourceCulture);
            }
        }

        internal static string Settings_AccountCredentialsRequiredTitle
        {
            get {
                return ResourceManager.GetString("Settings_AccountCredentialsRequiredTitle", resourceCulture);
            }
        }

        internal static string Settings_AccountDeleteAccountErrorMessage
        {
            get {
                return ResourceManager.GetString("Settings_AccountDeleteAccountErrorMessage", resourceCulture);
            }
        }

        internal static string Settings_AccountDeleteAccountErrorTitle
        {
            get {
                return ResourceManager.GetString("Settings_AccountDeleteAccountErrorTitle", resourceCulture);
            }
        }

        internal static string Settings_AccountDeleteAccountMessage
        {
            get {
                return ResourceManager.GetString("Settings_AccountDeleteAccountMessage", resourceCulture);
            }
        }

        internal static string Settings_AccountDeleteAccountSuccessMessage
        {
            get {
                return ResourceManager.GetString("Settings_AccountDeleteAccountSuccessMessage", resourceCulture);
            }
        }

        internal static string Settings_AccountDeleteAccountSuccessTitle
        {
            get {
                return ResourceManager.GetString("Settings_AccountDeleteAccountSuccessTitle", resourceCulture);
            }
        }

        internal static string Settings_AccountDeleteAccountTitle
        {
            get {
                return ResourceManager.GetString("Settings_AccountDeleteAccountTitle", resourceCulture);
            }
        }

        internal static string Settings_AccountDeleteButton
        {
            get {
                return ResourceManager.GetString("Settings_AccountDeleteButton", resourceCulture);
            }
        }

        internal static string Settings_AccountPasswordEnterPasswordPlaceholder
        {
            get {
                return ResourceManager.GetString("Settings_AccountPasswordEnterPasswordPlaceholder", resourceCulture);
            }
        }

        internal static string Settings_AccountPasswordEnterUsernamePlaceholder
        {
            get {
                return ResourceManager.GetString("Settings_AccountPasswordEnterUsernamePlaceholder", resourceCulture);
            }
        }

        internal static string Settings_AccountPasswordRequiredMessage
        {
            get {
                return ResourceManager.GetString("Settings_AccountPasswordRequiredMessage", resourceCulture);
            }
        }

        internal static string Settings_AccountPasswordRequiredTitle
        {
            get {
                return ResourceManager.GetString("Settings_AccountPasswordRequiredTitle", resourceCulture);
            }
        }

        internal static string Settings_AccountTitle
        {
            get {
                return ResourceManager.GetString("Settings_AccountTitle", resourceCulture);
            }
        }

        internal static string Settings_ArticleAutoFindOptionDistance
        {
            get {
                return ResourceManager.GetString("Settings_ArticleAutoFindOptionDistance", resourceCulture);
            }
        }

        internal static string Settings_ArticleAutoFindOptionTime
        {
            get {
                return ResourceManager.GetString("Settings_ArticleAutoFindOptionTime", resourceCulture);
            }
        }

        internal static string Settings_ArticleAutoFindTitle
        {
            get {
                return ResourceManager.GetString("Settings_ArticleAutoFindTitle", resourceCulture);
            }
        }

        internal static string Settings_AudioIntervalOptionOff
        {
            get {
                return ResourceManager.GetString("Settings_AudioIntervalOptionOff", resourceCulture);
            }
        }

        internal static string Settings_AudioIntervalTitle
        {
            get {
                return ResourceManager.GetString("Settings_AudioIntervalTitle", resourceCulture);
            }
        }

        internal static string Settings_DistanceOptionImperial
        {
            get {
                return ResourceManager.GetString("Settings_DistanceOptionImperial", resourceCulture);
            }
        }

        internal static string Settings_DistanceOptionMetric
        {
            get {
                return ResourceManager.GetString("Settings_DistanceOptionMetric", resourceCulture);
            }
        }

        internal static string Settings_DistanceOptionPaces
        {
            get {
                return ResourceManager.GetString("Settings_DistanceOptionPaces", resourceCulture);
            }
        }

        internal static string Settings_DistanceOptionPacesDescription
        {
            get {
                return ResourceManager.GetString("Settings_DistanceOptionPacesDescription", resourceCulture);
            }
        }

        internal static string Settings_DistanceTitle
        {
            get {
                return ResourceManager.GetString("Settings_DistanceTitle", resourceCulture);
            }
        }

        internal static string Settings_MapStyleOptionHybrid
        {
            get {
                return ResourceManager.GetString("Settings_MapStyleOptionHybrid", resourceCulture);
            }
        }

        internal static string Settings_MapStyleOptionSatellite
        {
            get {
                return ResourceManager.GetString("Settings_MapStyleOptionSatellite", resourceCulture);
            }
        }

        internal static string Settings_MapStyleOptionStandard
        {
            get {
                return ResourceManager.GetString("Settings_MapStyleOptionStandard", resourceCulture);
            }
        }

        internal static string Settings_MapStyleTitle
        {
            get {
                return ResourceManager.GetString("Settings_MapStyleTitle", resourceCulture);
            }
        }

        internal static string Settings_PageTitle
        {
            get {
                return ResourceManager.GetString("Settings_PageTitle", resourceCulture);
            }
        }

        internal static string Settings_SubscriptionExpirationLabel
        {
            get {
                return ResourceManager.GetString("Settings_SubscriptionExpirationLabel", resourceCulture);
            }
        }

        internal static string Settings_SubscriptionTitle
        {
            get {
                return ResourceManager.GetString("Settings_SubscriptionTitle", resourceCulture);
            }
        }

        internal static string Settings_VersionAppLabel
        {
            get {
                return ResourceManager.GetString("Settings_VersionAppLabel", resourceCulture);
            }
        }

        internal static string Settings_VersionOSLabel
        {
            get {
                return ResourceManager.GetString("Settings_VersionOSLabel", resourceCulture);
            }
        }

        internal static string Settings_VersionTitle
        {
            get {
                return ResourceManager.GetString("Settings_VersionTitle", resourceCulture);
            }
        }

        internal static string SocialControl_AddCommentPlaceholder
        {
            get {
                return ResourceManager.GetString("SocialControl_AddCommentPlaceholder", resourceCulture);
            }
        }

        internal static string SocialControl_And
        {
            get {
                return ResourceManager.GetString("SocialControl_And", resourceCulture);
            }
        }

        internal static string SocialControl_BeFirstToLikeLabel
        {
            get {
                return ResourceManager.GetString("SocialControl_BeFirstToLikeLabel", resourceCulture);
            }
        }

        internal static string SocialControl_ConfirmDeleteComment
        {
            get {
                return ResourceManager.GetString("SocialControl_ConfirmDeleteComment", resourceCulture);
            }
        }

        internal static string SocialControl_EnterCommentPlaceholder
        {
            get {
                return ResourceManager.GetString("SocialControl_EnterCommentPlaceholder", resourceCulture);
            }
        }

        internal static string SocialControl_NofLikedLabel
        {
            get {
                return ResourceManager.GetString("SocialControl_NofLikedLabel", resourceCulture);
            }
        }

        internal static string SocialControl_NotLoggedInLabel
        {
            get {
                return ResourceManager.GetString("SocialControl_NotLoggedInLabel", resourceCulture);
            }
        }

        internal static string SocialControl_PostCommentButton
        {
            get {
                return ResourceManager.GetString("SocialControl_PostCommentButton", resourceCulture);
            }
        }

        internal static string SocialControl_You
        {
            get {
                return ResourceManager.GetString("SocialControl_You", resourceCulture);
            }
        }

        internal static string SocialControl_NofOthers
        {
            get {
                return ResourceManager.GetString("SocialControl_NofOthers", resourceCulture);
            }
        }

        internal static string SocialControl_YouAndNofOthers
        {
            get {
                return ResourceManager.GetString("SocialControl_YouAndNofOthers", resourceCulture);
            }
        }

        internal static string SocialControl_OneOther
        {
            get {
                return ResourceManager.GetString("SocialControl_OneOther", resourceCulture);
            }
        }

        internal static string SocialControl_YouAndOneOther
        {
            get {
                return ResourceManager.GetString("SocialControl_YouAndOneOther", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_ArticlesLabel
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_ArticlesLabel", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_DistanceDogLabel
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_DistanceDogLabel", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_DistancePersonLabel
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_DistancePersonLabel", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_LayTimeLabel
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_LayTimeLabel", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_NofArticlesLabel
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_NofArticlesLabel", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_NoTrackNotesLabel
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_NoTrackNotesLabel", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_PageTitle
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_PageTitle", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_SelectedTrackDeleteButton
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_SelectedTrackDeleteButton", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_SelectedTrackDeleteMessage
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_SelectedTrackDeleteMessage", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_NofLikes
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_NofLikes", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_SelectedTrackDeleteTitle
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_SelectedTrackDeleteTitle", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_SelectedTrackEditButton
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_SelectedTrackEditButton", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_SelectedTrackShareAsGpxButton
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_SelectedTrackShareAsGpxButton", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_SelectedTrackTitle
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_SelectedTrackTitle", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_SelectedTrackTrimButton
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_SelectedTrackTrimButton", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_ShareTrackAsGpxTitle
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_ShareTrackAsGpxTitle", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_TimeDogLabel
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_TimeDogLabel", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_TimePersonLabel
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_TimePersonLabel", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_TrackNotesLabel
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_TrackNotesLabel", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_WeatherLabel
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_WeatherLabel", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_With
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_With", resourceCulture);
            }
        }

        internal static string Track_CompletedTrack_You
        {
            get {
                return ResourceManager.GetString("Track_CompletedTrack_You", resourceCulture);
            }
        }

        internal static string Track_ImportTrack_AdjustToLocalTimeLabel
        {
            get {
                return ResourceManager.GetString("Track_ImportTrack_AdjustToLocalTimeLabel", resourceCulture);
            }
        }

        internal static string Track_ImportTrack_AdvancedButton
        {
            get {
                return ResourceManager.GetString("Track_ImportTrack_AdvancedButton", resourceCulture);
            }
        }

        internal static string Track_ImportTrack_ImportErrorMessage
        {
            get {
                return ResourceManager.GetString("Track_ImportTrack_ImportErrorMessage", resourceCulture);
            }
        }

        internal static string Track_ImportTrack_ImportErrorTitle
        {
            get {
                return ResourceManager.GetString("Track_ImportTrack_ImportErrorTitle", resourceCulture);
            }
        }

        internal static string Track_ImportTrack_ImportSuccessMessage
        {
            get {
                return ResourceManager.GetString("Track_ImportTrack_ImportSuccessMessage", resourceCulture);
            }
        }

        internal static string Track_ImportTrack_ImportSuccessTitle
        {
            get {
                return ResourceManager.GetString("Track_ImportTrack_ImportSuccessTitle", resourceCulture);
            }
        }

        internal static string Track_ImportTrack_ImportTitleLabel
        {
            get {
                return ResourceManager.GetString("Track_ImportTrack_ImportTitleLabel", resourceCulture);
            }
        }

        internal static string Track_ImportTrack_ImportTrackButton
        {
            get {
                return ResourceManager.GetString("Track_ImportTrack_ImportTrackButton", resourceCulture);
            }
        }

        internal static string Track_ImportTrack_PageTitle
        {
            get {
                return ResourceManager.GetString("Track_ImportTrack_PageTitle", resourceCulture);
            }
        }

        internal static string Track_ImportTrack_TrackCreatedDateLabel
        {
            get {
                return ResourceManager.GetString("Track_ImportTrack_TrackCreatedDateLabel", resourceCulture);
            }
        }

        internal static string Track_ImportTrack_TrackNameLabel
        {
            get {
                return ResourceManager.GetString("Track_ImportTrack_TrackNameLabel", resourceCulture);
            }
        }

        internal static string Track_ImportTrack_TrackVisibilityLabel
        {
            get {
                return ResourceManager.GetString("Track_ImportTrack_TrackVisibilityLabel", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_AbortTrackMessage
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_AbortTrackMessage", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_AbortTrackTitle
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_AbortTrackTitle", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_ArticleOptionDeleteButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_ArticleOptionDeleteButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_ArticleOptionSetAsFoundButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_ArticleOptionSetAsFoundButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_ArticleOptionSetAsNotFoundButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_ArticleOptionSetAsNotFoundButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_ArticleOptionsTitle
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_ArticleOptionsTitle", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_BlindTrackMessage
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_BlindTrackMessage", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_BlindTrackTitle
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_BlindTrackTitle", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_DeleteTrackMessage
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_DeleteTrackMessage", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_DeleteTrackTitle
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_DeleteTrackTitle", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_DistanceLabel
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_DistanceLabel", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_DoneTrackingMessageLabel
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_DoneTrackingMessageLabel", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_DoneTrackingNoButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_DoneTrackingNoButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_DoneTrackingTitleLabel
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_DoneTrackingTitleLabel", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_DoneTrackingYesButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_DoneTrackingYesButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_ExtentButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_ExtentButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_FromPreviousLabel
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_FromPreviousLabel", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_FromStartLabel
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_FromStartLabel", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_GpsAccuracyLabel
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_GpsAccuracyLabel", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_LocateMeButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_LocateMeButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_MapTypeButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_MapTypeButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_MissingLocationMessage
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_MissingLocationMessage", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_MissingLocationTitle
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_MissingLocationTitle", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_ShareTrackAsGpxTitle
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_ShareTrackAsGpxTitle", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_TimeLabel
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_TimeLabel", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_TrackOptionDeleteButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_TrackOptionDeleteButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_TrackOptionEditButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_TrackOptionEditButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_TrackOptionShareAsGpxButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_TrackOptionShareAsGpxButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrack_TrackOptionsTitle
        {
            get {
                return ResourceManager.GetString("Track_LaidTrack_TrackOptionsTitle", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_ArticleOptionDeleteButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_ArticleOptionDeleteButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_ArticleOptionsTitle
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_ArticleOptionsTitle", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_ArticleOptionToggleStatusButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_ArticleOptionToggleStatusButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_DogLabel
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_DogLabel", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_DogMissingMessage
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_DogMissingMessage", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_DogMissingTitle
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_DogMissingTitle", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_DogNameLabel
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_DogNameLabel", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_DogNameMissingMessage
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_DogNameMissingMessage", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_DogNameMissingTitle
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_DogNameMissingTitle", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_DogNamePlaceholder
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_DogNamePlaceholder", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_NofArticlesLabel
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_NofArticlesLabel", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_PageTitle
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_PageTitle", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_PersonLabel
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_PersonLabel", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_SelectDogPickerTitle
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_SelectDogPickerTitle", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_SummaryLabel
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_SummaryLabel", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_TrackNameLabel
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_TrackNameLabel", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_TrackNameMissingMessage
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_TrackNameMissingMessage", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_TrackNameMissingTitle
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_TrackNameMissingTitle", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_TrackNamePlaceholder
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_TrackNamePlaceholder", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_TrackNotesLabel
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_TrackNotesLabel", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_TrackNotesPlaceholder
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_TrackNotesPlaceholder", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WeatherLabel
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WeatherLabel", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WeatherOptionCloudButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WeatherOptionCloudButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WeatherOptionNoneButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WeatherOptionNoneButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WeatherOptionRainButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WeatherOptionRainButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WeatherOptionSnowButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WeatherOptionSnowButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WeatherOptionsTitle
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WeatherOptionsTitle", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WeatherOptionSunButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WeatherOptionSunButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WindDirectionOptionEButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WindDirectionOptionEButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WindDirectionOptionNButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WindDirectionOptionNButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WindDirectionOptionNEButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WindDirectionOptionNEButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WindDirectionOptionNoneButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WindDirectionOptionNoneButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WindDirectionOptionNWButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WindDirectionOptionNWButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WindDirectionOptionSButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WindDirectionOptionSButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WindDirectionOptionSEButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WindDirectionOptionSEButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WindDirectionOptionsTitle
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WindDirectionOptionsTitle", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WindDirectionOptionSWButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WindDirectionOptionSWButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WindDirectionOptionWButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WindDirectionOptionWButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WindOptionCalmButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WindOptionCalmButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WindOptionMediumButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WindOptionMediumButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WindOptionNoneButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WindOptionNoneButton", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WindOptionsTitle
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WindOptionsTitle", resourceCulture);
            }
        }

        internal static string Track_LaidTrackSummary_WindOptionStrongButton
        {
            get {
                return ResourceManager.GetString("Track_LaidTrackSummary_WindOptionStrongButton", resourceCulture);
            }
        }

        internal static string Track_NewTrack_AbortTrackMessage
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_AbortTrackMessage", resourceCulture);
            }
        }

        internal static string Track_NewTrack_AbortTrackTitle
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_AbortTrackTitle", resourceCulture);
            }
        }

        internal static string Track_NewTrack_ArticleDistanceLabel
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_ArticleDistanceLabel", resourceCulture);
            }
        }

        internal static string Track_NewTrack_ArticleOptionDeleteButton
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_ArticleOptionDeleteButton", resourceCulture);
            }
        }

        internal static string Track_NewTrack_ArticleOptionsTitle
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_ArticleOptionsTitle", resourceCulture);
            }
        }

        internal static string Track_NewTrack_DeleteTrackMessage
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_DeleteTrackMessage", resourceCulture);
            }
        }

        internal static string Track_NewTrack_DeleteTrackTitle
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_DeleteTrackTitle", resourceCulture);
            }
        }

        internal static string Track_NewTrack_DoneTrackingMessageLabel
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_DoneTrackingMessageLabel", resourceCulture);
            }
        }

        internal static string Track_NewTrack_DoneTrackingNoButton
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_DoneTrackingNoButton", resourceCulture);
            }
        }

        internal static string Track_NewTrack_DoneTrackingTitleLabel
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_DoneTrackingTitleLabel", resourceCulture);
            }
        }

        internal static string Track_NewTrack_DoneTrackingYesButton
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_DoneTrackingYesButton", resourceCulture);
            }
        }

        internal static string Track_NewTrack_DropArticleButton
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_DropArticleButton", resourceCulture);
            }
        }

        internal static string Track_NewTrack_ExtentButton
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_ExtentButton", resourceCulture);
            }
        }

        internal static string Track_NewTrack_FromPreviousLabel
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_FromPreviousLabel", resourceCulture);
            }
        }

        internal static string Track_NewTrack_FromStartLabel
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_FromStartLabel", resourceCulture);
            }
        }

        internal static string Track_NewTrack_GpsAccuracyLabel
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_GpsAccuracyLabel", resourceCulture);
            }
        }

        internal static string Track_NewTrack_LocateMeButton
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_LocateMeButton", resourceCulture);
            }
        }

        internal static string Track_NewTrack_MapTypeButton
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_MapTypeButton", resourceCulture);
            }
        }

        internal static string Track_NewTrack_MissingLocationMessage
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_MissingLocationMessage", resourceCulture);
            }
        }

        internal static string Track_NewTrack_MissingLocationTitle
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_MissingLocationTitle", resourceCulture);
            }
        }

        internal static string Track_NewTrack_NofArticlesLabel
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_NofArticlesLabel", resourceCulture);
            }
        }

        internal static string Track_NewTrack_PageTitle
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_PageTitle", resourceCulture);
            }
        }

        internal static string Track_NewTrack_TimeLabel
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_TimeLabel", resourceCulture);
            }
        }

        internal static string Track_NewTrack_TrackOptionDeleteButton
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_TrackOptionDeleteButton", resourceCulture);
            }
        }

        internal static string Track_NewTrack_TrackOptionEditButton
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_TrackOptionEditButton", resourceCulture);
            }
        }

        internal static string Track_NewTrack_TrackOptionsTitle
        {
            get {
                return ResourceManager.GetString("Track_NewTrack_TrackOptionsTitle", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_ArticleOptionDeleteButton
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_ArticleOptionDeleteButton", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_ArticleOptionsTitle
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_ArticleOptionsTitle", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_DefaultTrackNameAfternoon
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_DefaultTrackNameAfternoon", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_DefaultTrackNameEvening
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_DefaultTrackNameEvening", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_DefaultTrackNameLunch
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_DefaultTrackNameLunch", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_DefaultTrackNameMorning
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_DefaultTrackNameMorning", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_DefaultTrackNameNight
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_DefaultTrackNameNight", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_DistanceLabel
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_DistanceLabel", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_DropEndArticleButton
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_DropEndArticleButton", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_DropEndArticleLabel
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_DropEndArticleLabel", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_DurationLabel
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_DurationLabel", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_NofArticlesLabel
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_NofArticlesLabel", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_PageTitle
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_PageTitle", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_SummaryLabel
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_SummaryLabel", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_TrackNameLabel
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_TrackNameLabel", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_TrackNameMissingMessage
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_TrackNameMissingMessage", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_TrackNameMissingTitle
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_TrackNameMissingTitle", resourceCulture);
            }
        }

        internal static string Track_NewTrackSummary_TrackNamePlaceholder
        {
            get {
                return ResourceManager.GetString("Track_NewTrackSummary_TrackNamePlaceholder", resourceCulture);
            }
        }

        internal static string Track_TrackListFeed_LoadTrackUpdateButton
        {
            get {
                return ResourceManager.GetString("Track_TrackListFeed_LoadTrackUpdateButton", resourceCulture);
            }
        }

        internal static string Track_TrackListFeed_NoTracksMessageLabel
        {
            get {
                return ResourceManager.GetString("Track_TrackListFeed_NoTracksMessageLabel", resourceCulture);
            }
        }

        internal static string Track_TrackListFeed_NoTracksTitleLabel
        {
            get {
                return ResourceManager.GetString("Track_TrackListFeed_NoTracksTitleLabel", resourceCulture);
            }
        }

        internal static string Track_TrackListFeed_PageTitle
        {
            get {
                return ResourceManager.GetString("Track_TrackListFeed_PageTitle", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_BlindTrackEmailBody
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_BlindTrackEmailBody", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_BlindTrackEmailSubject
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_BlindTrackEmailSubject", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_ClonePersonTrackButton
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_ClonePersonTrackButton", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_CloneTrackButton
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_CloneTrackButton", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_CloneTrackName
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_CloneTrackName", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_IncompleteTrackMessage1Label
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_IncompleteTrackMessage1Label", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_IncompleteTrackMessage2Label
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_IncompleteTrackMessage2Label", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_IncompleteTrackMessage3Label
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_IncompleteTrackMessage3Label", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_IncompleteTrackTitleLabel
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_IncompleteTrackTitleLabel", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_LoadTrackUpdateButton
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_LoadTrackUpdateButton", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_NoEmailClientMessage
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_NoEmailClientMessage", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_NoEmailClientTitle
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_NoEmailClientTitle", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_NormalTrackEmailBody
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_NormalTrackEmailBody", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_NormalTrackEmailSubject
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_NormalTrackEmailSubject", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_NoTracksMessageLabel
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_NoTracksMessageLabel", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_NoTracksTitleLabel
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_NoTracksTitleLabel", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_PageTitle
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_PageTitle", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_ShareTrackBlindButton
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_ShareTrackBlindButton", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_ShareTrackButton
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_ShareTrackButton", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_ShareTrackNormalButton
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_ShareTrackNormalButton", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_ShareTrackTitle
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_ShareTrackTitle", resourceCulture);
            }
        }

        internal static string Track_TrackListLaid_UseTrackButton
        {
            get {
                return ResourceManager.GetString("Track_TrackListLaid_UseTrackButton", resourceCulture);
            }
        }

        internal static string Track_TrackListMyTracks_LoadTrackUpdateButton
        {
            get {
                return ResourceManager.GetString("Track_TrackListMyTracks_LoadTrackUpdateButton", resourceCulture);
            }
        }

        internal static string Track_TrackListMyTracks_NoTracksMessageLabel
        {
            get {
                return ResourceManager.GetString("Track_TrackListMyTracks_NoTracksMessageLabel", resourceCulture);
            }
        }

        internal static string Track_TrackListMyTracks_NoTracksTitleLabel
        {
            get {
                return ResourceManager.GetString("Track_TrackListMyTracks_NoTracksTitleLabel", resourceCulture);
            }
        }

        internal static string Track_TrackListMyTracks_PageTitle
        {
            get {
                return ResourceManager.GetString("Track_TrackListMyTracks_PageTitle", resourceCulture);
            }
        }

        internal static string Track_TrimTrack_ConfirmTrimMessage
        {
            get {
                return ResourceManager.GetString("Track_TrimTrack_ConfirmTrimMessage", resourceCulture);
            }
        }

        internal static string Track_TrimTrack_ConfirmTrimTitle
        {
            get {
                return ResourceManager.GetString("Track_TrimTrack_ConfirmTrimTitle", resourceCulture);
            }
        }

        internal static string Track_TrimTrack_DogTrackLabel
        {
            get {
                return ResourceManager.GetString("Track_TrimTrack_DogTrackLabel", resourceCulture);
            }
        }

        internal static string Track_TrimTrack_PersonTrackLabel
        {
            get {
                return ResourceManager.GetString("Track_TrimTrack_PersonTrackLabel", resourceCulture);
            }
        }

        internal static string TrackControl_ArticlesLabel
        {
            get {
                return ResourceManager.GetString("TrackControl_ArticlesLabel", resourceCulture);
            }
        }

        internal static string TrackControl_DistanceLabel
        {
            get {
                return ResourceManager.GetString("TrackControl_DistanceLabel", resourceCulture);
            }
        }

        internal static string TrackControl_LaytimeLabel
        {
            get {
                return ResourceManager.GetString("TrackControl_LaytimeLabel", resourceCulture);
            }
        }

        internal static string TrackControl_With
        {
            get {
                return ResourceManager.GetString("TrackControl_With", resourceCulture);
            }
        }

        internal static string TrackLaidControl_ArticlesLabel
        {
            get {
                return ResourceManager.GetString("TrackLaidControl_ArticlesLabel", resourceCulture);
            }
        }

        internal static string TrackLaidControl_DistanceLabel
        {
            get {
                return ResourceManager.GetString("TrackLaidControl_DistanceLabel", resourceCulture);
            }
        }

        internal static string TrackLaidControl_LaytimeLabel
        {
            get {
                return ResourceManager.GetString("TrackLaidControl_LaytimeLabel", resourceCulture);
            }
        }

        internal static string TrackList_FeedTab
        {
            get {
                return ResourceManager.GetString("TrackList_FeedTab", resourceCulture);
            }
        }

        internal static string TrackList_LaidTab
        {
            get {
                return ResourceManager.GetString("TrackList_LaidTab", resourceCulture);
            }
        }

        internal static string TrackList_MyTracksTab
        {
            get {
                return ResourceManager.GetString("TrackList_MyTracksTab", resourceCulture);
            }
        }

        internal static string WEATHER_CLOUD
        {
            get {
                return ResourceManager.GetString("WEATHER_CLOUD", resourceCulture);
            }
        }

        internal static string WEATHER_NONE
        {
            get {
                return ResourceManager.GetString("WEATHER_NONE", resourceCulture);
            }
        }

        internal static string WEATHER_RAIN
        {
            get {
                return ResourceManager.GetString("WEATHER_RAIN", resourceCulture);
            }
        }

        internal static string WEATHER_SNOW
        {
            get {
                return ResourceManager.GetString("WEATHER_SNOW", resourceCulture);
            }
        }

        internal static string WEATHER_SUN
        {
            get {
                return ResourceManager.GetString("WEATHER_SUN", resourceCulture);
            }
        }

        internal static string WIND_CALM
        {
            get {
                return ResourceManager.GetString("WIND_CALM", resourceCulture);
            }
        }

        internal static string WIND_DIRECTION_EAST
        {
            get {
                return ResourceManager.GetString("WIND_DIRECTION_EAST", resourceCulture);
            }
        }

        internal static string WIND_DIRECTION_NONE
        {
            get {
                return ResourceManager.GetString("WIND_DIRECTION_NONE", resourceCulture);
            }
        }

        internal static string WIND_DIRECTION_NORTH
        {
            get {
                return ResourceManager.GetString("WIND_DIRECTION_NORTH", resourceCulture);
            }
        }

        internal static string WIND_DIRECTION_NORTH_EAST
        {
            get {
                return ResourceManager.GetString("WIND_DIRECTION_NORTH_EAST", resourceCulture);
            }
        }

        internal static string WIND_DIRECTION_NORTH_WEST
        {
            get {
                return ResourceManager.GetString("WIND_DIRECTION_NORTH_WEST", resourceCulture);
            }
        }

        internal static string WIND_DIRECTION_SOUTH
        {
            get {
                return ResourceManager.GetString("WIND_DIRECTION_SOUTH", resourceCulture);
            }
        }

        internal static string WIND_DIRECTION_SOUTH_EAST
        {
            get {
                return ResourceManager.GetString("WIND_DIRECTION_SOUTH_EAST", resourceCulture);
            }
        }

        internal static string WIND_DIRECTION_SOUTH_WEST
        {
            get {
                return ResourceManager.GetString("WIND_DIRECTION_SOUTH_WEST", resourceCulture);
            }
        }

        internal static string WIND_DIRECTION_WEST
        {
            get {
                return ResourceManager.GetString("WIND_DIRECTION_WEST", resourceCulture);
            }
        }

        internal static string WIND_MEDIUM
        {
            get {
                return ResourceManager.GetString("WIND_MEDIUM", resourceCulture);
            }
        }

        internal static string WIND_NONE
        {
            get {
                return ResourceManager.GetString("WIND_NONE", resourceCulture);
            }
        }

        internal static string WIND_STRONG
        {
            get {
                return ResourceManager.GetString("WIND_STRONG", resourceCulture);
            }
        }
    }
}
