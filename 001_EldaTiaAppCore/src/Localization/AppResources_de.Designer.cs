namespace EldaTia.App.Core.Localization {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Questa classe è stata generata automaticamente dalla classe StronglyTypedResourceBuilder
    // tramite uno strumento quale ResGen o Visual Studio.
    // Per aggiungere o rimuovere un membro, modificare il file con estensione ResX ed eseguire nuovamente ResGen
    // con l'opzione /str oppure ricompilare il progetto VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.1.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AppResources_de {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources_de() {
        }
        
        /// <summary>
        ///   Restituisce l'istanza di ResourceManager nella cache utilizzata da questa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.Equals(null, resourceMan)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EldaTia.App.Core.Localization.AppResources_de", typeof(AppResources_de).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Esegue l'override della proprietà CurrentUICulture del thread corrente per tutte le
        ///   ricerche di risorse eseguite utilizzando questa classe di risorse fortemente tipizzata.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string MainViewModel_SurveyCardText {
            get {
                return ResourceManager.GetString("MainViewModel.SurveyCardText", resourceCulture);
            }
        }
        
        internal static string SurveyAdminViewModel_Title {
            get {
                return ResourceManager.GetString("SurveyAdminViewModel.Title", resourceCulture);
            }
        }
        
        internal static string SurveyAdminViewModel_EmptyList {
            get {
                return ResourceManager.GetString("SurveyAdminViewModel.EmptyList", resourceCulture);
            }
        }
        
        internal static string SurveyAdminViewModel_ValidationsDates {
            get {
                return ResourceManager.GetString("SurveyAdminViewModel.ValidationsDates", resourceCulture);
            }
        }
        
        internal static string SurveyAdminViewModel_SurveyEnded {
            get {
                return ResourceManager.GetString("SurveyAdminViewModel.SurveyEnded", resourceCulture);
            }
        }
        
        internal static string SurveyAdminViewModel_SurveyWaiting {
            get {
                return ResourceManager.GetString("SurveyAdminViewModel.SurveyWaiting", resourceCulture);
            }
        }
        
        internal static string SurveyAdminViewModel_SurveyStarted {
            get {
                return ResourceManager.GetString("SurveyAdminViewModel.SurveyStarted", resourceCulture);
            }
        }
        
        internal static string SurveyAdminDetailViewModel_SurveyBtnStart {
            get {
                return ResourceManager.GetString("SurveyAdminDetailViewModel.SurveyBtnStart", resourceCulture);
            }
        }
        
        internal static string SurveyAdminDetailViewModel_SurveyBtnEnd {
            get {
                return ResourceManager.GetString("SurveyAdminDetailViewModel.SurveyBtnEnd", resourceCulture);
            }
        }
        
        internal static string SurveyAdminDetailViewModel_SurveyBtnRisposte {
            get {
                return ResourceManager.GetString("SurveyAdminDetailViewModel.SurveyBtnRisposte", resourceCulture);
            }
        }
        
        internal static string SurveyAdminDetailViewModel_SurveyDetailTitle {
            get {
                return ResourceManager.GetString("SurveyAdminDetailViewModel.SurveyDetailTitle", resourceCulture);
            }
        }
        
        internal static string SurveyAdminDetailViewModel_SurveyStartConfirmTitle {
            get {
                return ResourceManager.GetString("SurveyAdminDetailViewModel.SurveyStartConfirmTitle", resourceCulture);
            }
        }
        
        internal static string SurveyAdminDetailViewModel_SurveyStartConfirmMessage {
            get {
                return ResourceManager.GetString("SurveyAdminDetailViewModel.SurveyStartConfirmMessage", resourceCulture);
            }
        }
        
        internal static string SurveyAdminDetailViewModel_SurveyEndConfirmTitle {
            get {
                return ResourceManager.GetString("SurveyAdminDetailViewModel.SurveyEndConfirmTitle", resourceCulture);
            }
        }
        
        internal static string SurveyAdminDetailViewModel_SurveyEndConfirmMessage {
            get {
                return ResourceManager.GetString("SurveyAdminDetailViewModel.SurveyEndConfirmMessage", resourceCulture);
            }
        }
        
        internal static string SurveyAdminDetailViewModel_SurveyRisposteMessage {
            get {
                return ResourceManager.GetString("SurveyAdminDetailViewModel.SurveyRisposteMessage", resourceCulture);
            }
        }
        
        internal static string SurveyViewModel_Title {
            get {
                return ResourceManager.GetString("SurveyViewModel.Title", resourceCulture);
            }
        }
        
        internal static string ResetPasswordViewModel_Msg_Title_Attention {
            get {
                return ResourceManager.GetString("ResetPasswordViewModel.Msg_Title_Attention", resourceCulture);
            }
        }
        
        internal static string ResetPasswordWithCodeViewModel_Msg_Title_Attention {
            get {
                return ResourceManager.GetString("ResetPasswordWithCodeViewModel.Msg_Title_Attention", resourceCulture);
            }
        }
        
        internal static string ResetPasswordWithCodeViewModel_Msg_Title_Error {
            get {
                return ResourceManager.GetString("ResetPasswordWithCodeViewModel.Msg_Title_Error", resourceCulture);
            }
        }
        
        internal static string ResetPasswordWithCodeViewModel_Msg_FieldsEmpty {
            get {
                return ResourceManager.GetString("ResetPasswordWithCodeViewModel.Msg_FieldsEmpty", resourceCulture);
            }
        }
        
        internal static string ResetPasswordWithCodeViewModel_Msg_FieldsUsernameWithSpace {
            get {
                return ResourceManager.GetString("ResetPasswordWithCodeViewModel.Msg_FieldsUsernameWithSpace", resourceCulture);
            }
        }
        
        internal static string ResetPasswordWithCodeViewModel_Msg_FieldsPasswordWithSpace {
            get {
                return ResourceManager.GetString("ResetPasswordWithCodeViewModel.Msg_FieldsPasswordWithSpace", resourceCulture);
            }
        }
        
        internal static string ResetPasswordWithCodeViewModel_Msg_FieldsPasswordNotCorrect {
            get {
                return ResourceManager.GetString("ResetPasswordWithCodeViewModel.Msg_FieldsPasswordNotCorrect", resourceCulture);
            }
        }
        
        internal static string ResetPasswordWithCodeViewModel_Msg_FieldsPasswordNotEquals {
            get {
                return ResourceManager.GetString("ResetPasswordWithCodeViewModel.Msg_FieldsPasswordNotEquals", resourceCulture);
            }
        }
        
        internal static string ResetPasswordWithCodeViewModel_Msg_ResetCodeLenght {
            get {
                return ResourceManager.GetString("ResetPasswordWithCodeViewModel.Msg_ResetCodeLenght", resourceCulture);
            }
        }
        
        internal static string ResetPasswordWithCodeViewModel_Msg_Title_Success {
            get {
                return ResourceManager.GetString("ResetPasswordWithCodeViewModel.Msg_Title_Success", resourceCulture);
            }
        }
        
        internal static string ResetPasswordWithCodeViewModel_Msg_SuccessCodIncExist {
            get {
                return ResourceManager.GetString("ResetPasswordWithCodeViewModel.Msg_SuccessCodIncExist", resourceCulture);
            }
        }
        
        internal static string ResetPasswordWithCodeViewModel_Msg_OkButton {
            get {
                return ResourceManager.GetString("ResetPasswordWithCodeViewModel.Msg_OkButton", resourceCulture);
            }
        }
        
        internal static string ResetPasswordWithCodeViewModel_ErrorResetFailed {
            get {
                return ResourceManager.GetString("ResetPasswordWithCodeViewModel.ErrorResetFailed", resourceCulture);
            }
        }
        
        internal static string ResetPasswordWithCodeViewModel_ResetCodeScaduto {
            get {
                return ResourceManager.GetString("ResetPasswordWithCodeViewModel.ResetCodeScaduto", resourceCulture);
            }
        }
        
        internal static string ResetPasswordWithCodeViewModel_PasswordUpdatedSuccess {
            get {
                return ResourceManager.GetString("ResetPasswordWithCodeViewModel.PasswordUpdatedSuccess", resourceCulture);
            }
        }
        
        internal static string ResetPasswordWithCodeViewModel_PasswordUpdatedLoginFailed {
            get {
                return ResourceManager.GetString("ResetPasswordWithCodeViewModel.PasswordUpdatedLoginFailed", resourceCulture);
            }
        }
        
        internal static string SignupViewModel_Msg_Title_Attention {
            get {
                return ResourceManager.GetString("SignupViewModel.Msg_Title_Attention", resourceCulture);
            }
        }
        
        internal static string SignupViewModel_Msg_CodeLenght {
            get {
                return ResourceManager.GetString("SignupViewModel.Msg_CodeLenght", resourceCulture);
            }
        }
        
        internal static string SignupWithCodeViewModel_Msg_Title_Attention {
            get {
                return ResourceManager.GetString("SignupWithCodeViewModel.Msg_Title_Attention", resourceCulture);
            }
        }
        
        internal static string SignupWithCodeViewModel_Msg_Title_Error {
            get {
                return ResourceManager.GetString("SignupWithCodeViewModel.Msg_Title_Error", resourceCulture);
            }
        }
        
        internal static string SignupWithCodeViewModel_Msg_Title_Success {
            get {
                return ResourceManager.GetString("SignupWithCodeViewModel.Msg_Title_Success", resourceCulture);
            }
        }
        
        internal static string SignupWithCodeViewModel_Msg_SuccessCodIncExist {
            get {
                return ResourceManager.GetString("SignupWithCodeViewModel.Msg_SuccessCodIncExist", resourceCulture);
            }
        }
        
        internal static string SignupWithCodeViewModel_Msg_OkButton {
            get {
                return ResourceManager.GetString("SignupWithCodeViewModel.Msg_OkButton", resourceCulture);
            }
        }
        
        internal static string SignupWithCodeViewModel_Msg_CodeLenght {
            get {
                return ResourceManager.GetString("SignupWithCodeViewModel.Msg_CodeLenght", resourceCulture);
            }
        }
        
        internal static string SignupWithCodeViewModel_Msg_FieldsPasswordWithSpace {
            get {
                return ResourceManager.GetString("SignupWithCodeViewModel.Msg_FieldsPasswordWithSpace", resourceCulture);
            }
        }
        
        internal static string SignupWithCodeViewModel_Msg_FieldsUsernameWithSpace {
            get {
                return ResourceManager.GetString("SignupWithCodeViewModel.Msg_FieldsUsernameWithSpace", resourceCulture);
            }
        }
        
        internal static string SignupWithCodeViewModel_Msg_UsernameLenght {
            get {
                return ResourceManager.GetString("SignupWithCodeViewModel.Msg_UsernameLenght", resourceCulture);
            }
        }
        
        internal static string SignupWithCodeViewModel_Msg_UsernameNotValid {
            get {
                return ResourceManager.GetString("SignupWithCodeViewModel.Msg_UsernameNotValid", resourceCulture);
            }
        }
        
        internal static string SignupWithCodeViewModel_Msg_FieldsPasswordNotCorrect {
            get {
                return ResourceManager.GetString("SignupWithCodeViewModel.Msg_FieldsPasswordNotCorrect", resourceCulture);
            }
        }
        
        internal static string SignupWithCodeViewModel_Msg_FieldsPasswordNotEquals {
            get {
                return ResourceManager.GetString("SignupWithCodeViewModel.Msg_FieldsPasswordNotEquals", resourceCulture);
            }
        }
        
        internal static string SignupWithCodeViewModel_Msg_FieldsEmpty {
            get {
                return ResourceManager.GetString("SignupWithCodeViewModel.Msg_FieldsEmpty", resourceCulture);
            }
        }
        
        internal static string SignupWithCodeViewModel_Msg_CompletedSuccess {
            get {
                return ResourceManager.GetString("SignupWithCodeViewModel.Msg_CompletedSuccess", resourceCulture);
            }
        }
        
        internal static string SignupWithCodeViewModel_Msg_SuccessLoginFailed {
            get {
                return ResourceManager.GetString("SignupWithCodeViewModel.Msg_SuccessLoginFailed", resourceCulture);
            }
        }
        
        internal static string MainViewModel_Msg_Benvenuta {
            get {
                return ResourceManager.GetString("MainViewModel.Msg_Benvenuta", resourceCulture);
            }
        }
        
        internal static string MainViewModel_Msg_OkButton {
            get {
                return ResourceManager.GetString("MainViewModel.Msg_OkButton", resourceCulture);
            }
        }
        
        internal static string MainViewModel_Msg_AnnullaButton {
            get {
                return ResourceManager.GetString("MainViewModel.Msg_AnnullaButton", resourceCulture);
            }
        }
        
        internal static string MainViewModel_Msg_FirstInstallation {
            get {
                return ResourceManager.GetString("MainViewModel.Msg_FirstInstallation", resourceCulture);
            }
        }
        
        internal static string MainViewModel_NewParty {
            get {
                return ResourceManager.GetString("MainViewModel.NewParty", resourceCulture);
            }
        }
        
        internal static string MainViewModel_PadronaDiCasa {
            get {
                return ResourceManager.GetString("MainViewModel.PadronaDiCasa", resourceCulture);
            }
        }
        
        internal static string MainViewModel_PadronaHint {
            get {
                return ResourceManager.GetString("MainViewModel.PadronaHint", resourceCulture);
            }
        }
        
        internal static string MainViewModel_Msg_Title_Info {
            get {
                return ResourceManager.GetString("MainViewModel.Msg_Title_Info", resourceCulture);
            }
        }
        
        internal static string MainViewModel_Msg_FunctionNotActive {
            get {
                return ResourceManager.GetString("MainViewModel.Msg_FunctionNotActive", resourceCulture);
            }
        }
        
        internal static string MainViewModel_NuovoAppuntamento {
            get {
                return ResourceManager.GetString("MainViewModel.NuovoAppuntamento", resourceCulture);
            }
        }
        
        internal static string MainViewModel_NuovoPartyRapido {
            get {
                return ResourceManager.GetString("MainViewModel.NuovoPartyRapido", resourceCulture);
            }
        }
        
        internal static string MainViewModel_ClienteRiferimento {
            get {
                return ResourceManager.GetString("MainViewModel.ClienteRiferimento", resourceCulture);
            }
        }
        
        internal static string MainViewModel_CercaCliente {
            get {
                return ResourceManager.GetString("MainViewModel.CercaCliente", resourceCulture);
            }
        }
        
        internal static string SettingsViewModel_Msg_Title_Attention {
            get {
                return ResourceManager.GetString("SettingsViewModel.Msg_Title_Attention", resourceCulture);
            }
        }
        
        internal static string SettingsViewModel_Msg_AssistenzaAlert {
            get {
                return ResourceManager.GetString("SettingsViewModel.Msg_AssistenzaAlert", resourceCulture);
            }
        }
        
        internal static string SettingsViewModel_Msg_YesButton {
            get {
                return ResourceManager.GetString("SettingsViewModel.Msg_YesButton", resourceCulture);
            }
        }
        
        internal static string SettingsViewModel_Msg_AnnullaButton {
            get {
                return ResourceManager.GetString("SettingsViewModel.Msg_AnnullaButton", resourceCulture);
            }
        }
        
        internal static string SettingsViewModel_Msg_Title_Info {
            get {
                return ResourceManager.GetString("SettingsViewModel.Msg_Title_Info", resourceCulture);
            }
        }
        
        internal static string SettingsViewModel_Msg_Title_Error {
            get {
                return ResourceManager.GetString("SettingsViewModel.Msg_Title_Error", resourceCulture);
            }
        }
        
        internal static string SpecialSalesViewModel_Msg_Title_Info {
            get {
                return ResourceManager.GetString("SpecialSalesViewModel.Msg_Title_Info", resourceCulture);
            }
        }
        
        internal static string SpecialSalesViewModel_CheckInternetConnection {
            get {
                return ResourceManager.GetString("SpecialSalesViewModel.CheckInternetConnection", resourceCulture);
            }
        }
        
        internal static string SpecialSalesViewModel_NoSpecialSales {
            get {
                return ResourceManager.GetString("SpecialSalesViewModel.NoSpecialSales", resourceCulture);
            }
        }
        
        internal static string SpecialSaleDetailViewModel_Msg_Title_Info {
            get {
                return ResourceManager.GetString("SpecialSaleDetailViewModel.Msg_Title_Info", resourceCulture);
            }
        }
        
        internal static string SpecialSalesImgViewModel_Msg_Title_Info {
            get {
                return ResourceManager.GetString("SpecialSalesImgViewModel.Msg_Title_Info", resourceCulture);
            }
        }
        
        internal static string SpecialSalesImgViewModel_CheckInternetConnection {
            get {
                return ResourceManager.GetString("SpecialSalesImgViewModel.CheckInternetConnection", resourceCulture);
            }
        }
        
        internal static string SpecialSalesImgViewModel_NoSpecialSales {
            get {
                return ResourceManager.GetString("SpecialSalesImgViewModel.NoSpecialSales", resourceCulture);
            }
        }
        
        internal static string SpecialSaleDetailImgViewModel_Msg_Title_Info {
            get {
                return ResourceManager.GetString("SpecialSaleDetailImgViewModel.Msg_Title_Info", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_LoginCredentialError {
            get {
                return ResourceManager.GetString("WebApiHelper.LoginCredentialError", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_ConnectionIssues {
            get {
                return ResourceManager.GetString("WebApiHelper.ConnectionIssues", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_UnkownError {
            get {
                return ResourceManager.GetString("WebApiHelper.UnkownError", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_CheckInternetConnection {
            get {
                return ResourceManager.GetString("WebApiHelper.CheckInternetConnection", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_ErrorIntheRequest {
            get {
                return ResourceManager.GetString("WebApiHelper.ErrorIntheRequest", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_CodeResponsibleActive {
            get {
                return ResourceManager.GetString("WebApiHelper.CodeResponsibleActive", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_ResponsibleStopped {
            get {
                return ResourceManager.GetString("WebApiHelper.ResponsibleStopped", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_CodeInvalid {
            get {
                return ResourceManager.GetString("WebApiHelper.CodeInvalid", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_ImpossibleSendSMS {
            get {
                return ResourceManager.GetString("WebApiHelper.ImpossibleSendSMS", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_ErrorSendingSMS {
            get {
                return ResourceManager.GetString("WebApiHelper.ErrorSendingSMS", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_ErrorFound {
            get {
                return ResourceManager.GetString("WebApiHelper.ErrorFound", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_UserAlredyChosen {
            get {
                return ResourceManager.GetString("WebApiHelper.UserAlredyChosen", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_CheckVersionApp {
            get {
                return ResourceManager.GetString("WebApiHelper.CheckVersionApp", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_BadOldPassword {
            get {
                return ResourceManager.GetString("WebApiHelper.BadOldPassword", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_NewPasswordSame {
            get {
                return ResourceManager.GetString("WebApiHelper.NewPasswordSame", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_UserNotFound {
            get {
                return ResourceManager.GetString("WebApiHelper.UserNotFound", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_SmsNotSent {
            get {
                return ResourceManager.GetString("WebApiHelper.SmsNotSent", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_PhoneNotFound {
            get {
                return ResourceManager.GetString("WebApiHelper.PhoneNotFound", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_ErrorCodIncExist {
            get {
                return ResourceManager.GetString("WebApiHelper.ErrorCodIncExist", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_ErrorDoubleUser {
            get {
                return ResourceManager.GetString("WebApiHelper.ErrorDoubleUser", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_ErrorNoCodReset {
            get {
                return ResourceManager.GetString("WebApiHelper.ErrorNoCodReset", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_ResetCodeNotFound {
            get {
                return ResourceManager.GetString("WebApiHelper.ResetCodeNotFound", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_ErrorDoubleCodReset {
            get {
                return ResourceManager.GetString("WebApiHelper.ErrorDoubleCodReset", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_ErrorResetFailed {
            get {
                return ResourceManager.GetString("WebApiHelper.ErrorResetFailed", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_ErrorConfirmPassword {
            get {
                return ResourceManager.GetString("WebApiHelper.ErrorConfirmPassword", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_ResetCodeScaduto {
            get {
                return ResourceManager.GetString("WebApiHelper.ResetCodeScaduto", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_ShortResetCodeCompare {
            get {
                return ResourceManager.GetString("WebApiHelper.ShortResetCodeCompare", resourceCulture);
            }
        }
        
        internal static string WebApiHelper_ShortResetCode {
            get {
                return ResourceManager.GetString("WebApiHelper.ShortResetCode", resourceCulture);
            }
        }
        
        internal static string ChangePasswordViewModel_Msg_Title_Error {
            get {
                return ResourceManager.GetString("ChangePasswordViewModel.Msg_Title_Error", resourceCulture);
            }
        }
        
        internal static string ChangePasswordViewModel_Msg_Title_Attention {
            get {
                return ResourceManager.GetString("ChangePasswordViewModel.Msg_Title_Attention", resourceCulture);
            }
        }
        
        internal static string ChangePasswordViewModel_Msg_FieldsPasswordWithSpace {
            get {
                return ResourceManager.GetString("ChangePasswordViewModel.Msg_FieldsPasswordWithSpace", resourceCulture);
            }
        }
        
        internal static string ChangePasswordViewModel_Msg_FieldsPasswordNotCorrect {
            get {
                return ResourceManager.GetString("ChangePasswordViewModel.Msg_FieldsPasswordNotCorrect", resourceCulture);
            }
        }
        
        internal static string ChangePasswordViewModel_Msg_FieldsPasswordNotEquals {
            get {
                return ResourceManager.GetString("ChangePasswordViewModel.Msg_FieldsPasswordNotEquals", resourceCulture);
            }
        }
        
        internal static string ChangePasswordViewModel_Msg_FieldsNotOk {
            get {
                return ResourceManager.GetString("ChangePasswordViewModel.Msg_FieldsNotOk", resourceCulture);
            }
        }
        
        internal static string ChangePasswordViewModel_Msg_Title_Success {
            get {
                return ResourceManager.GetString("ChangePasswordViewModel.Msg_Title_Success", resourceCulture);
            }
        }
        
        internal static string ChangePasswordViewModel_Msg_OkButton {
            get {
                return ResourceManager.GetString("ChangePasswordViewModel.Msg_OkButton", resourceCulture);
            }
        }
        
        internal static string ChangePasswordViewModel_Msg_PasswordUpdatedSuccess {
            get {
                return ResourceManager.GetString("ChangePasswordViewModel.Msg_PasswordUpdatedSuccess", resourceCulture);
            }
        }
        
        internal static string ChangePasswordViewModel_Msg_PasswordUpdatedLoginFailed {
            get {
                return ResourceManager.GetString("ChangePasswordViewModel.Msg_PasswordUpdatedLoginFailed", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_Attenzione {
            get {
                return ResourceManager.GetString("JustViewModelBase.Attenzione", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_CheckInternetConnection {
            get {
                return ResourceManager.GetString("JustViewModelBase.CheckInternetConnection", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_CheckInternetConnectionFirstLogin {
            get {
                return ResourceManager.GetString("JustViewModelBase.CheckInternetConnectionFirstLogin", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_UserNotEnabled {
            get {
                return ResourceManager.GetString("JustViewModelBase.UserNotEnabled", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_PasswordExpiredAtLogin {
            get {
                return ResourceManager.GetString("JustViewModelBase.PasswordExpiredAtLogin", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_Aggiorna {
            get {
                return ResourceManager.GetString("JustViewModelBase.Aggiorna", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_Annulla {
            get {
                return ResourceManager.GetString("JustViewModelBase.Annulla", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_ServerDownOrConnectionIssues {
            get {
                return ResourceManager.GetString("JustViewModelBase.ServerDownOrConnectionIssues", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_UsernameOrPasswordNotValid {
            get {
                return ResourceManager.GetString("JustViewModelBase.UsernameOrPasswordNotValid", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_LogoutPasswordInScadenza {
            get {
                return ResourceManager.GetString("JustViewModelBase.LogoutPasswordInScadenza", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_CambiaPassword {
            get {
                return ResourceManager.GetString("JustViewModelBase.CambiaPassword", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_Logout {
            get {
                return ResourceManager.GetString("JustViewModelBase.Logout", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_LogoutPasswordInScadenzaUserGiaAvvisato {
            get {
                return ResourceManager.GetString("JustViewModelBase.LogoutPasswordInScadenzaUserGiaAvvisato", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_Yes {
            get {
                return ResourceManager.GetString("JustViewModelBase.Yes", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_No {
            get {
                return ResourceManager.GetString("JustViewModelBase.No", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_PasswordExpired {
            get {
                return ResourceManager.GetString("JustViewModelBase.PasswordExpired", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_OK {
            get {
                return ResourceManager.GetString("JustViewModelBase.OK", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_LoginCredentialError {
            get {
                return ResourceManager.GetString("JustViewModelBase.LoginCredentialError", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_PasswordAlreadyChanged {
            get {
                return ResourceManager.GetString("JustViewModelBase.PasswordAlreadyChanged", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_ConnectionIssues {
            get {
                return ResourceManager.GetString("JustViewModelBase.ConnectionIssues", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_PasswordExpireSoon {
            get {
                return ResourceManager.GetString("JustViewModelBase.PasswordExpireSoon", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_PasswordGiaCambiata {
            get {
                return ResourceManager.GetString("JustViewModelBase.PasswordGiaCambiata", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_DateLastSyncMessage {
            get {
                return ResourceManager.GetString("JustViewModelBase.DateLastSyncMessage", resourceCulture);
            }
        }
        
        internal static string JustViewModelBase_Clienti {
            get {
                return ResourceManager.GetString("JustViewModelBase.Clienti", resourceCulture);
            }
        }
        
        internal static string SyncAllData_SyncUpdateCompleted {
            get {
                return ResourceManager.GetString("SyncAllData.SyncUpdateCompleted", resourceCulture);
            }
        }
        
        internal static string SyncAllData_Success {
            get {
                return ResourceManager.GetString("SyncAllData.Success", resourceCulture);
            }
        }
        
        internal static string SyncAllData_Error {
            get {
                return ResourceManager.GetString("SyncAllData.Error", resourceCulture);
            }
        }
        
        internal static string SyncAllData_Info {
            get {
                return ResourceManager.GetString("SyncAllData.Info", resourceCulture);
            }
        }
        
        internal static string SyncAllData_CheckInternetConnection {
            get {
                return ResourceManager.GetString("SyncAllData.CheckInternetConnection", resourceCulture);
            }
        }
        
        internal static string SyncAllData_SyncUpdateCompletedWithErrors {
            get {
                return ResourceManager.GetString("SyncAllData.SyncUpdateCompletedWithErrors", resourceCulture);
            }
        }
        
        internal static string SyncAllData_CannotSendRecruitment {
            get {
                return ResourceManager.GetString("SyncAllData.CannotSendRecruitment", resourceCulture);
            }
        }
        
        internal static string SyncAllData_synchronizationFailed {
            get {
                return ResourceManager.GetString("SyncAllData.synchronizationFailed", resourceCulture);
            }
        }
        
        internal static string SyncAllData_RiceviAssistenza {
            get {
                return ResourceManager.GetString("SyncAllData.RiceviAssistenza", resourceCulture);
            }
        }
        
        internal static string SyncAllData_SiEVerificatoProblema {
            get {
                return ResourceManager.GetString("SyncAllData.SiEVerificatoProblema", resourceCulture);
            }
        }
        
        internal static string SyncAllData_ErroreDeserializzazioneEventi {
            get {
                return ResourceManager.GetString("SyncAllData.ErroreDeserializzazioneEventi", resourceCulture);
            }
        }
        
        internal static string SyncAllData_receivingWrongData {
            get {
                return ResourceManager.GetString("SyncAllData.receivingWrongData", resourceCulture);
            }
        }
        
        internal static string SyncAllData_ItProbablyAlreadyAnswered {
            get {
                return ResourceManager.GetString("SyncAllData.ItProbablyAlreadyAnswered", resourceCulture);
            }
        }
        
        internal static string SyncAllData_RequestToParticipateToTheCurrentEventYouAnswered {
            get {
                return ResourceManager.GetString("SyncAllData.RequestToParticipateToTheCurrentEventYouAnswered", resourceCulture);
            }
        }
        
        internal static string SyncAllData_Yes {
            get {
                return ResourceManager.GetString("SyncAllData.Yes", resourceCulture);
            }
        }
        
        internal static string SyncAllData_No {
            get {
                return ResourceManager.GetString("SyncAllData.No", resourceCulture);
            }
        }
        
        internal static string SyncAllData_Maybe {
            get {
                return ResourceManager.GetString("SyncAllData.Maybe", resourceCulture);
            }
        }
        
        internal static string SyncAllData_NessunaRisposta {
            get {
                return ResourceManager.GetString("SyncAllData.NessunaRisposta", resourceCulture);
            }
        }
        
        internal static string SyncAllData_ErrorUpdatePartecipants {
            get {
                return ResourceManager.GetString("SyncAllData.ErrorUpdatePartecipants", resourceCulture);
            }
        }
        
        internal static string SyncAllData_ErrorUpdatePartecipantsCurrentEvent {
            get {
                return ResourceManager.GetString("SyncAllData.ErrorUpdatePartecipantsCurrentEvent", resourceCulture);
            }
        }
        
        internal static string SyncAllData_ErrorUpdateEventTypes {
            get {
                return ResourceManager.GetString("SyncAllData.ErrorUpdateEventTypes", resourceCulture);
            }
        }
        
        internal static string SyncAllData_notPossibleToForwardTheRequest {
            get {
                return ResourceManager.GetString("SyncAllData.notPossibleToForwardTheRequest", resourceCulture);
            }
        }
        
        internal static string SyncAllData_RegistrationCompleted {
            get {
                return ResourceManager.GetString("SyncAllData.RegistrationCompleted", resourceCulture);
            }
        }
        
        internal static string SyncAllData_RegistrationPartiallyCompleted {
            get {
                return ResourceManager.GetString("SyncAllData.RegistrationPartiallyCompleted", resourceCulture);
            }
        }
        
        internal static string SyncAllData_NessunPartecipante {
            get {
                return ResourceManager.GetString("SyncAllData.NessunPartecipante", resourceCulture);
            }
        }
        
        internal static string SyncAllData_WaitingForAnswer {
            get {
                return ResourceManager.GetString("SyncAllData.WaitingForAnswer", resourceCulture);
            }
        }
        
        internal static string SyncAllData_InviatoAlComputer {
            get {
                return ResourceManager.GetString("SyncAllData.InviatoAlComputer", resourceCulture);
            }
        }
        
        internal static string SyncAllData_ReclutamentoChiuso {
            get {
                return ResourceManager.GetString("SyncAllData.ReclutamentoChiuso", resourceCulture);
            }
        }
        
        internal static string SyncAllData_ErrorUpdateDocumentsTypes {
            get {
                return ResourceManager.GetString("SyncAllData.ErrorUpdateDocumentsTypes", resourceCulture);
            }
        }
        
        internal static string SyncAllData_ErrorUpdateHotels {
            get {
                return ResourceManager.GetString("SyncAllData.ErrorUpdateHotels", resourceCulture);
            }
        }
        
        internal static string SyncAllData_ErrorUpdateHotelsNotAssociated {
            get {
                return ResourceManager.GetString("SyncAllData.ErrorUpdateHotelsNotAssociated", resourceCulture);
            }
        }
        
        internal static string ChooseClienteViewModel_LabelPartyRapido {
            get {
                return ResourceManager.GetString("ChooseClienteViewModel.LabelPartyRapido", resourceCulture);
            }
        }
        
        internal static string ChooseClienteViewModel_MessageZeroResult {
            get {
                return ResourceManager.GetString("ChooseClienteViewModel.MessageZeroResult", resourceCulture);
            }
        }
        
        internal static string ChooseClienteViewModel_ScegliAltro {
            get {
                return ResourceManager.GetString("ChooseClienteViewModel.ScegliAltro", resourceCulture);
            }
        }
        
        internal static string ChooseClienteViewModel_LabelCreazioneParty {
            get {
                return ResourceManager.GetString("ChooseClienteViewModel.LabelCreazioneParty", resourceCulture);
            }
        }
        
        internal static string ChooseClienteViewModel_ButtonCreaParty {
            get {
                return ResourceManager.GetString("ChooseClienteViewModel.ButtonCreaParty", resourceCulture);
            }
        }
        
        internal static string ChooseClienteViewModel_Seleziona {
            get {
                return ResourceManager.GetString("ChooseClienteViewModel.Seleziona", resourceCulture);
            }
        }
        
        internal static string ClienteDetailViewModel_AlertAttenzione {
            get {
                return ResourceManager.GetString("ClienteDetailViewModel.AlertAttenzione", resourceCulture);
            }
        }
        
        internal static string ClienteDetailViewModel_AlertInfo {
            get {
                return ResourceManager.GetString("ClienteDetailViewModel.AlertInfo", resourceCulture);
            }
        }
        
        internal static string ClienteDetailViewModel_AlertMessageConfermaEliminazione {
            get {
                return ResourceManager.GetString("ClienteDetailViewModel.AlertMessageConfermaEliminazione", resourceCulture);
            }
        }
        
        internal static string ClienteDetailViewModel_AlertMessageClienteEliminato {
            get {
                return ResourceManager.GetString("ClienteDetailViewModel.AlertMessageClienteEliminato", resourceCulture);
            }
        }
        
        internal static string ClienteDetailViewModel_AlertButtonProcedi {
            get {
                return ResourceManager.GetString("ClienteDetailViewModel.AlertButtonProcedi", resourceCulture);
            }
        }
        
        internal static string ClienteDetailViewModel_AlertButtonAnnulla {
            get {
                return ResourceManager.GetString("ClienteDetailViewModel.AlertButtonAnnulla", resourceCulture);
            }
        }
        
        internal static string ClienteDetailViewModel_AnonymousNome {
            get {
                return ResourceManager.GetString("ClienteDetailViewModel.AnonymousNome", resourceCulture);
            }
        }
        
        internal static string ClienteDetailViewModel_AnonymousCognome {
            get {
                return ResourceManager.GetString("ClienteDetailViewModel.AnonymousCognome", resourceCulture);
            }
        }
        
        internal static string ClienteDetailViewModel_AlertMessageConfermaSbiancaCliente {
            get {
                return ResourceManager.GetString("ClienteDetailViewModel.AlertMessageConfermaSbiancaCliente", resourceCulture);
            }
        }
        
        internal static string ClienteDetailViewModel_AlertButtonRendiAnonimo {
            get {
                return ResourceManager.GetString("ClienteDetailViewModel.AlertButtonRendiAnonimo", resourceCulture);
            }
        }
        
        internal static string EventDetailEditViewModel_DefaultHotelDescription {
            get {
                return ResourceManager.GetString("EventDetailEditViewModel.DefaultHotelDescription", resourceCulture);
            }
        }
        
        internal static string EventDetailEditViewModel_EventDataError {
            get {
                return ResourceManager.GetString("EventDetailEditViewModel.EventDataError", resourceCulture);
            }
        }
        
        internal static string DigitalCardViewModel_FileNamePrefix {
            get {
                return ResourceManager.GetString("DigitalCardViewModel.FileNamePrefix", resourceCulture);
            }
        }
        
        internal static string DigitalCardViewModel_ShareText {
            get {
                return ResourceManager.GetString("DigitalCardViewModel.ShareText", resourceCulture);
            }
        }
        
        internal static string DigitalCardViewModel_Title {
            get {
                return ResourceManager.GetString("DigitalCardViewModel.Title", resourceCulture);
            }
        }
        
        internal static string ConfermaOrdiniViewModel_Title {
            get {
                return ResourceManager.GetString("ConfermaOrdiniViewModel.Title", resourceCulture);
            }
        }
        
        internal static string PartyDetailViewModel_AddPartecipants {
            get {
                return ResourceManager.GetString("PartyDetailViewModel.AddPartecipants", resourceCulture);
            }
        }
        
        internal static string PartyDetailViewModel_Annulla {
            get {
                return ResourceManager.GetString("PartyDetailViewModel.Annulla", resourceCulture);
            }
        }
        
        internal static string IndiAssegnaViewModel_Assegna {
            get {
                return ResourceManager.GetString("IndiAssegnaViewModel.Assegna", resourceCulture);
            }
        }
        
        internal static string ScannerQRViewModel_LblCountDown {
            get {
                return ResourceManager.GetString("ScannerQRViewModel.LblCountDown", resourceCulture);
            }
        }
        
        internal static string ScannerQRViewModel_BeepateTimeoutEventMessage {
            get {
                return ResourceManager.GetString("ScannerQRViewModel.BeepateTimeoutEventMessage", resourceCulture);
            }
        }
        
        internal static string IndiEsitoNoteViewModel_Annulla {
            get {
                return ResourceManager.GetString("IndiEsitoNoteViewModel.Annulla", resourceCulture);
            }
        }
        
        internal static string IndiAssegnaViewModel_Annulla {
            get {
                return ResourceManager.GetString("IndiAssegnaViewModel.Annulla", resourceCulture);
            }
        }
        
        internal static string ChiusuraSettimanaViewModel_Annulla {
            get {
                return ResourceManager.GetString("ChiusuraSettimanaViewModel.Annulla", resourceCulture);
            }
        }
        
        internal static string IndiDetailViewModel_Annulla {
            get {
                return ResourceManager.GetString("IndiDetailViewModel.Annulla", resourceCulture);
            }
        }
        
        internal static string ChooseClienteViewModel_Annulla {
            get {
                return ResourceManager.GetString("ChooseClienteViewModel.Annulla", resourceCulture);
            }
        }
        
        internal static string CreateEditClienteViewModel_Annulla {
            get {
                return ResourceManager.GetString("CreateEditClienteViewModel.Annulla", resourceCulture);
            }
        }
        
        internal static string PropostaOrdineViewModel_Annulla {
            get {
                return ResourceManager.GetString("PropostaOrdineViewModel.Annulla", resourceCulture);
            }
        }
        
        internal static string EventsViewModel_Ok {
            get {
                return ResourceManager.GetString("EventsViewModel.Ok", resourceCulture);
            }
        }
        
        internal static string EventsViewModel_AutoBeepSyncSuccess {
            get {
                return ResourceManager.GetString("EventsViewModel.AutoBeepSyncSuccess", resourceCulture);
            }
        }
        
        internal static string EventsViewModel_SuccessoRegistrazione {
            get {
                return ResourceManager.GetString("EventsViewModel.SuccessoRegistrazione", resourceCulture);
            }
        }
        
        internal static string EventsViewModel_AutoBeepSyncError {
            get {
                return ResourceManager.GetString("EventsViewModel.AutoBeepSyncError", resourceCulture);
            }
        }
        
        internal static string EventsViewModel_Info {
            get {
                return ResourceManager.GetString("EventsViewModel.Info", resourceCulture);
            }
        }
        
        internal static string EventsViewModel_CheckInternetConnectionEventAutoBeep {
            get {
                return ResourceManager.GetString("EventsViewModel.CheckInternetConnectionEventAutoBeep", resourceCulture);
            }
        }
        
        internal static string EventsViewModel_Attenzione {
            get {
                return ResourceManager.GetString("EventsViewModel.Attenzione", resourceCulture);
            }
        }
        
        internal static string EventsViewModel_NessunInvitoAdEvento {
            get {
                return ResourceManager.GetString("EventsViewModel.NessunInvitoAdEvento", resourceCulture);
            }
        }
        
        internal static string EventDetailViewModel_LblCountDown {
            get {
                return ResourceManager.GetString("EventDetailViewModel.LblCountDown", resourceCulture);
            }
        }
        
        internal static string EventDetailViewModel_BeepateTimeoutEventMessage {
            get {
                return ResourceManager.GetString("EventDetailViewModel.BeepateTimeoutEventMessage", resourceCulture);
            }
        }
        
        internal static string EventDetailViewModel_Error {
            get {
                return ResourceManager.GetString("EventDetailViewModel.Error", resourceCulture);
            }
        }
        
        internal static string EventDetailViewModel_Ok {
            get {
                return ResourceManager.GetString("EventDetailViewModel.Ok", resourceCulture);
            }
        }
        
        internal static string EventDetailViewModel_EventDataError {
            get {
                return ResourceManager.GetString("EventDetailViewModel.EventDataError", resourceCulture);
            }
        }
        
        internal static string EventDetailViewModel_Info {
            get {
                return ResourceManager.GetString("EventDetailViewModel.Info", resourceCulture);
            }
        }
        
        internal static string EventDetailViewModel_Successo {
            get {
                return ResourceManager.GetString("EventDetailViewModel.Successo", resourceCulture);
            }
        }
        
        internal static string EventDetailViewModel_SynchronizationWithSuccess {
            get {
                return ResourceManager.GetString("EventDetailViewModel.SynchronizationWithSuccess", resourceCulture);
            }
        }
        
        internal static string EventDetailViewModel_NotSynchronizationUntilYouSaveTheEvent {
            get {
                return ResourceManager.GetString("EventDetailViewModel.NotSynchronizationUntilYouSaveTheEvent", resourceCulture);
            }
        }
        
        internal static string EventDetailViewModel_Attenzione {
            get {
                return ResourceManager.GetString("EventDetailViewModel.Attenzione", resourceCulture);
            }
        }
        
        internal static string EventDetailViewModel_CheckInternetConnection {
            get {
                return ResourceManager.GetString("EventDetailViewModel.CheckInternetConnection", resourceCulture);
            }
        }
        
        internal static string EventDetailEditViewModel_Ok {
            get {
                return ResourceManager.GetString("EventDetailEditViewModel.Ok", resourceCulture);
            }
        }
        
        internal static string EventDetailEditViewModel_Info {
            get {
                return ResourceManager.GetString("EventDetailEditViewModel.Info", resourceCulture);
            }
        }
        
        internal static string EventDetailEditViewModel_DatiAggiornati {
            get {
                return ResourceManager.GetString("EventDetailEditViewModel.DatiAggiornati", resourceCulture);
            }
        }
        
        internal static string EventDetailEditViewModel_NuovoEventoCreato {
            get {
                return ResourceManager.GetString("EventDetailEditViewModel.NuovoEventoCreato", resourceCulture);
            }
        }
        
        internal static string EventDetailEditViewModel_ProblemWithStoring {
            get {
                return ResourceManager.GetString("EventDetailEditViewModel.ProblemWithStoring", resourceCulture);
            }
        }
        
        internal static string EventDetailEditViewModel_CheckFieldsBeforeSave {
            get {
                return ResourceManager.GetString("EventDetailEditViewModel.CheckFieldsBeforeSave", resourceCulture);
            }
        }
        
        internal static string EventDetailEditViewModel_TitleLenghtCheck {
            get {
                return ResourceManager.GetString("EventDetailEditViewModel.TitleLenghtCheck", resourceCulture);
            }
        }
        
        internal static string EventDetailEditViewModel_CannotEditContextTables {
            get {
                return ResourceManager.GetString("EventDetailEditViewModel.CannotEditContextTables", resourceCulture);
            }
        }
        
        internal static string EventDetailEditViewModel_Error {
            get {
                return ResourceManager.GetString("EventDetailEditViewModel.Error", resourceCulture);
            }
        }
        
        internal static string PartecipantsListViewModel_Info {
            get {
                return ResourceManager.GetString("PartecipantsListViewModel.Info", resourceCulture);
            }
        }
        
        internal static string PartecipantsListViewModel_NessunPartecipante {
            get {
                return ResourceManager.GetString("PartecipantsListViewModel.NessunPartecipante", resourceCulture);
            }
        }
        
        internal static string ChoiceInvitedViewModel_Info {
            get {
                return ResourceManager.GetString("ChoiceInvitedViewModel.Info", resourceCulture);
            }
        }
        
        internal static string ChoiceInvitedViewModel_NessunPartecipante {
            get {
                return ResourceManager.GetString("ChoiceInvitedViewModel.NessunPartecipante", resourceCulture);
            }
        }
        
        internal static string DeleteAccountViewModel_ErrorDeleteAccount {
            get {
                return ResourceManager.GetString("DeleteAccountViewModel.ErrorDeleteAccount", resourceCulture);
            }
        }
        
        internal static string ProfileViewModel_GruppoAziende {
            get {
                return ResourceManager.GetString("ProfileViewModel.GruppoAziende", resourceCulture);
            }
        }
        
        internal static string ProfileViewModel_Azienda {
            get {
                return ResourceManager.GetString("ProfileViewModel.Azienda", resourceCulture);
            }
        }
        
        internal static string ProfileViewModel_SuperCapo {
            get {
                return ResourceManager.GetString("ProfileViewModel.SuperCapo", resourceCulture);
            }
        }
        
        internal static string ProfileViewModel_Coordinatore {
            get {
                return ResourceManager.GetString("ProfileViewModel.Coordinatore", resourceCulture);
            }
        }
        
        internal static string ProfileViewModel_AssistenteZona {
            get {
                return ResourceManager.GetString("ProfileViewModel.AssistenteZona", resourceCulture);
            }
        }
        
        internal static string ProfileViewModel_AssistenteGruppo {
            get {
                return ResourceManager.GetString("ProfileViewModel.AssistenteGruppo", resourceCulture);
            }
        }
        
        internal static string ProfileViewModel_Incaricata {
            get {
                return ResourceManager.GetString("ProfileViewModel.Incaricata", resourceCulture);
            }
        }
        
        internal static string ProfileViewModel_Cliente {
            get {
                return ResourceManager.GetString("ProfileViewModel.Cliente", resourceCulture);
            }
        }
        
        internal static string ProfileViewModel_NonSpecificato {
            get {
                return ResourceManager.GetString("ProfileViewModel.NonSpecificato", resourceCulture);
            }
        }
        
        internal static string TutorialViewModel_Title {
            get {
                return ResourceManager.GetString("TutorialViewModel.Title", resourceCulture);
            }
        }
    }
}
