/*
 * Declares the remote interface of the AAI service: an ID for each remote function, the value
 * enums its calls exchange, and the interfaces for servers, observers and reply handlers. A client
 * calls IAAService.RegisterClient to get an IServerSession, then asks that session for the
 * password, users-and-groups, cluster-security, e-mail, domain and hotfolder servers. Most server
 * methods return void and take a reply-handler object, so their outcome can only arrive through
 * calls on that handler. Subscribe and Unsubscribe register observer objects, whose methods report
 * additions, changes and removals.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Ixvera.IFace.Aai {
    // Interface identifiers.
    public enum FunctionID {
        /// <summary>
        /// Members have no explicit values, so each one's number is its position counted from zero.
        /// AASERVICE__CONNECT is 0, SERVERSESSION__REMOVE_REF is 4 and
        /// HOTFOLDERSERVER_ENABLE_FILESHARING is 176. Inserting, removing or reordering a member
        /// changes the number of every member after it. Names pair an upper-case interface name
        /// with a method name. Each group also has a __REMOVE_REF entry, and the AAService group
        /// has __CONNECT; none of these has a matching method in the interfaces below.
        /// </summary>
        AASERVICE__CONNECT,
        AASERVICE__REMOVE_REF,
        AASERVICE_REGISTER_CLIENT,
        AASERVICE_GET_SETTINGS_SERVER,
        SERVERSESSION__REMOVE_REF,
        SERVERSESSION_UNREGISTER,
        SERVERSESSION_GET_PASSWORD_HANDLER,
        SERVERSESSION_GET_USERS_AND_GROUPS_SERVER,
        SERVERSESSION_GET_CLUSTER_SECURITY_SERVER,
        SERVERSESSION_GET_EMAIL_ADDRESS_SERVER,
        SERVERSESSION_GET_DOMAIN_CONFIGURATOR,
        SERVERSESSION_GET_HOTFOLDER_SERVER,
        /// <summary>
        /// The Settings group follows the two ServerSession groups in this enum, though ISettings
        /// is reached from IAAService.GetSettingsServer, not from the session.
        /// </summary>
        SETTINGS__REMOVE_REF,
        SETTINGS_GET_SETTING,
        SETTINGS_SET_SETTING,
        SETTINGS_GET_POSSIBLE_VALUES,
        PASSWORDHANDLER__REMOVE_REF,
        PASSWORDHANDLER_ENCRYPT,
        PASSWORDHANDLER_DECRYPT,
        PASSWORDHANDLER_VALIDATE_PASSWORD,
        PASSWORDHANDLER_GET_ENCRYPTION_TYPE,
        CLUSTERSECURITYSERVER__REMOVE_REF,
        CLUSTERSECURITYSERVER_GET_NAME,
        CLUSTERSECURITYSERVER_GET_KEY_MATERIAL,
        CLUSTERSECURITYSERVER_EXPORT_CLUSTER_INFO_FOR_KEY_EXCHANGE,
        CLUSTERSECURITYSERVER_IMPORT_CLUSTER_INFO_FROM_KEY_EXCHANGE,
        CLUSTERSECURITYSERVER_GENERATE_NEW_CLUSTER_INFO,
        CLUSTERSECURITYSERVER_IMPORT_CLUSTER_INFO,
        CLUSTERSECURITYSERVER_SIGN_DATA,
        CLUSTERSECURITYSERVER_IS_SIGNATURE_VALID,
        CLUSTERSECURITYSERVER_ENCRYPT_DATA,
        CLUSTERSECURITYSERVER_DECRYPT_DATA,
        EMAILADDRESSSERVER__REMOVE_REF,
        EMAILADDRESSSERVER_ADD_EMAIL_ADDRESSES,
        EMAILADDRESSSERVER_DELETE_EMAIL_ADDRESSES,
        EMAILADDRESSSERVER_IMPORT_EMAIL_ADDRESSES,
        EMAILADDRESSSERVER_EXPORT_EMAIL_ADDRESSES,
        EMAILADDRESSSERVER_GET_EMAIL_ADDRESSES,
        /// <summary>
        /// Reply-handler and notification interfaces get their own groups here, next to the server
        /// group whose methods take them as arguments.
        /// </summary>
        GETEMAILADDRESSESREPLYHANDLER__REMOVE_REF,
        GETEMAILADDRESSESREPLYHANDLER_FAILED,
        GETEMAILADDRESSESREPLYHANDLER_SUCCEEDED,
        USERSANDGROUPSSERVER__REMOVE_REF,
        USERSANDGROUPSSERVER_SUBSCRIBE,
        USERSANDGROUPSSERVER_UNSUBSCRIBE,
        USERSANDGROUPSSERVER_ADD_LOCAL_USER,
        USERSANDGROUPSSERVER_REMOVE_LOCAL_USERS,
        USERSANDGROUPSSERVER_UPDATE_LOCAL_USER,
        USERSANDGROUPSSERVER_SET_LOCAL_USER_GROUP_MEMBERSHIP,
        USERSANDGROUPSSERVER_SET_GROUP_MEMBERS,
        USERSANDGROUPSSERVER_ADD_GROUP,
        USERSANDGROUPSSERVER_REMOVE_GROUPS,
        USERSANDGROUPSSERVER_UPDATE_GROUP,
        USERSANDGROUPSSERVER_LOG_IN_USER_AT_MACHINE,
        USERSANDGROUPSSERVER_LOG_IN_EXTERNAL_USER_AT_MACHINE,
        USERSANDGROUPSSERVER_LOG_OUT_USER_AT_MACHINE,
        USERSANDGROUPSSERVER_REPORT_ACTIVITY_AT_MACHINE,
        USERSANDGROUPSSERVER_CREATE_NONCE,
        USERSANDGROUPSSERVER_AUTHENTICATE_USER_NOT_AT_MACHINE,
        USERSANDGROUPSSERVER_AUTHENTICATE_USER_NOT_AT_MACHINE_SYNC,
        USERSANDGROUPSSERVER_IS_ANY_USER_ALLOWED_TO_ACCESS_JOB,
        USERSANDGROUPSSERVER_IS_USER_ALLOWED_TO_ACCESS_JOB,
        USERSANDGROUPSSERVER_CHANGE_PASSWORD,
        USERSANDGROUPSSERVER_GET_PASSWORD_RESET_TOKEN,
        USERSANDGROUPSSERVER_IS_PASSWORD_RESET_TOKEN_VALID,
        USERSANDGROUPSSERVER_RESET_PASSWORD,
        USERSANDGROUPSSERVER_CHECK_PASSWORD_COMPLEXITY,
        USERSANDGROUPSSERVER_GET_USER_PRINCIPAL_NAME,
        USERSANDGROUPSSERVER_VALIDATE_NETWORK_USERNAME,
        USERSANDGROUPSSERVER_SET_AUTHENTICATION_MODE,
        USERSANDGROUPSSERVER_SET_USER_SESSION_TIMER_EXPIRATION_ENABLED,
        USERSANDGROUPSSERVER_SET_USER_SESSION_TIMEOUT,
        USERSANDGROUPSSERVER_SET_DISABLE_USER_AFTER_TOO_MANY_FAILED_PASSWORD_ATTEMPTS,
        USERSANDGROUPSSERVER_SET_MAX_NOF_FAILED_PASSWORD_ATTEMPTS,
        USERSANDGROUPSSERVER_SET_REQUIRE_FULLY_QUALIFIED_JOB_OWNER,
        USERSANDGROUPSSERVER_SET_CHECK_PASSWORD_COMPLEXITY_ENABLED,
        USERSANDGROUPSSERVER_SET_PASSWORD_MIN_LENGTH,
        USERSANDGROUPSSERVER_SET_PASSWORD_REQUIRE_MIXED,
        USERSANDGROUPSSERVER_SET_PASSWORD_MIN_DIGITS,
        USERSANDGROUPSSERVER_SET_PASSWORD_MIN_SPECIAL,
        USERSANDGROUPSSERVER_SET_PASSWORD_WARN_AGE_DAYS,
        USERSANDGROUPSSERVER_SET_GROUP_FOR_SMART_CARD_USERS_FROM_UNKNOWN_DOMAIN,
        USERSANDGROUPSSERVER_SET_ENABLE_SMART_CARD_PIN_CODE,
        USERSANDGROUPSSERVER_TEST_SMART_CARD,
        USERSANDGROUPSSERVER_SET_ENABLE_NFC_CARD_PIN_CODE,
        USERSANDGROUPSSERVER_TEST_NFC_CARD,
        USERSANDGROUPSSERVER_TEST_NFC_CARD_PIN_CODE,
        TESTNFCCARDPINCODEREPLYHANDLER__REMOVE_REF,
        TESTNFCCARDPINCODEREPLYHANDLER_DONE,
        TESTSMARTCARDREPLYHANDLER__REMOVE_REF,
        TESTSMARTCARDREPLYHANDLER_DONE,
        TESTNFCCARDREPLYHANDLER__REMOVE_REF,
        TESTNFCCARDREPLYHANDLER_DONE,
        CHANGEPASSWORDREPLYHANDLER__REMOVE_REF,
        CHANGEPASSWORDREPLYHANDLER_SUCCEEDED,
        CHANGEPASSWORDREPLYHANDLER_FAILED,
        /// <summary>
        /// This group holds one entry per IUsersAndGroupsNotifications method, in the order that
        /// interface declares them.
        /// </summary>
        USERSANDGROUPSNOTIFICATIONS__REMOVE_REF,
        USERSANDGROUPSNOTIFICATIONS_LOCAL_USERS_ADDED,
        USERSANDGROUPSNOTIFICATIONS_LOCAL_USER_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_LOCAL_USERS_REMOVED,
        USERSANDGROUPSNOTIFICATIONS_CARD_STATUS_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_USER_GROUP_MEMBERSHIP_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_GROUPS_ADDED,
        USERSANDGROUPSNOTIFICATIONS_GROUP_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_GROUPS_REMOVED,
        USERSANDGROUPSNOTIFICATIONS_USER_AT_MACHINE_LOGGED_IN,
        USERSANDGROUPSNOTIFICATIONS_USER_AT_MACHINE_LOGGED_OUT,
        USERSANDGROUPSNOTIFICATIONS_AUTHENTICATION_MODE_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_USER_SESSION_TIMER_EXPIRATION_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_USER_SESSION_TIMEOUT_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_DISABLE_USER_AFTER_TOO_MANY_FAILED_PASSWORD_ATTEMPTS_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_MAX_NOF_FAILED_PASSWORD_ATTEMPTS_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_REQUIRE_FULLY_QUALIFIED_JOB_OWNER_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_CHECK_PASSWORD_COMPLEXITY_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_PASSWORD_MIN_LENGTH_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_PASSWORD_REQUIRE_MIXED_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_PASSWORD_MIN_DIGITS_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_PASSWORD_MIN_SPECIAL_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_PASSWORD_WARN_AGE_DAYS_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_GROUP_FOR_SMART_CARD_USERS_FROM_UNKNOWN_DOMAIN_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_ENABLE_SMART_CARD_PIN_CODE_CHANGED,
        USERSANDGROUPSNOTIFICATIONS_ENABLE_NFC_CARD_PIN_CODE_CHANGED,
        EDITGROUPMEMBERSHIPREPLYHANDLER__REMOVE_REF,
        EDITGROUPMEMBERSHIPREPLYHANDLER_DONE,
        EDITUSERREPLYHANDLER__REMOVE_REF,
        EDITUSERREPLYHANDLER_DONE,
        EDITGROUPREPLYHANDLER__REMOVE_REF,
        EDITGROUPREPLYHANDLER_DONE,
        REPLYHANDLER__REMOVE_REF,
        REPLYHANDLER_DONE,
        EXTERNALUSERREPLYHANDLER__REMOVE_REF,
        EXTERNALUSERREPLYHANDLER_DONE,
        AUTHENTICATIONREPLYHANDLER__REMOVE_REF,
        AUTHENTICATIONREPLYHANDLER_SUCCEEDED,
        AUTHENTICATIONREPLYHANDLER_FAILED,
        DOMAINCONFIGURATOR__REMOVE_REF,
        DOMAINCONFIGURATOR_SUBSCRIBE,
        DOMAINCONFIGURATOR_UNSUBSCRIBE,
        DOMAINCONFIGURATOR_GET_DOMAIN_CONTROLLERS,
        DOMAINCONFIGURATOR_ADD_DOMAIN,
        DOMAINCONFIGURATOR_UPDATE_DOMAIN,
        DOMAINCONFIGURATOR_DELETE_DOMAINS,
        DOMAINCONFIGURATOR_TEST_DOMAIN,
        DOMAINCONFIGURATOR_AUTHENTICATE_USER,
        DOMAINCONFIGURATOR_GET_EMAIL_ADDRESS_WITHOUT_LOGGED_IN_OPERATOR,
        DOMAINCONFIGURATOR_GET_EMAIL_ADDRESS_WITH_LOGGED_IN_OPERATOR,
        DOMAINCONFIGURATOR_GET_DOMAIN_GROUPS,
        DOMAINNOTIFICATIONS__REMOVE_REF,
        DOMAINNOTIFICATIONS_DOMAIN_ADDED,
        DOMAINNOTIFICATIONS_DOMAIN_CHANGED,
        DOMAINNOTIFICATIONS_DOMAINS_REMOVED,
        GETDOMAINCONTROLLERSREPLYHANDLER__REMOVE_REF,
        GETDOMAINCONTROLLERSREPLYHANDLER_DONE,
        EDITDOMAINREPLYHANDLER__REMOVE_REF,
        EDITDOMAINREPLYHANDLER_DONE,
        TESTDOMAINREPLYHANDLER__REMOVE_REF,
        TESTDOMAINREPLYHANDLER_DONE,
        AUTHENTICATEUSERREPLYHANDLER__REMOVE_REF,
        AUTHENTICATEUSERREPLYHANDLER_SUCCESS,
        AUTHENTICATEUSERREPLYHANDLER_FAILED,
        GETDOMAINGROUPSREPLYHANDLER__REMOVE_REF,
        GETDOMAINGROUPSREPLYHANDLER_DONE,
        HOTFOLDERREPLYHANDLER__REMOVE_REF,
        HOTFOLDERREPLYHANDLER_DONE,
        HOTFOLDERNOTIFICATIONS__REMOVE_REF,
        HOTFOLDERNOTIFICATIONS_HOTFOLDER_ADDED,
        HOTFOLDERNOTIFICATIONS_HOTFOLDER_STOPPED,
        HOTFOLDERNOTIFICATIONS_HOTFOLDER_CHANGED,
        HOTFOLDERNOTIFICATIONS_HOTFOLDER_REMOVED,
        HOTFOLDERNOTIFICATIONS_SMB_FILESHARING_ENABLED_CHANGED,
        HOTFOLDERNOTIFICATIONS_WEBDAV_FILESHARING_ENABLED_CHANGED,
        HOTFOLDERSERVER__REMOVE_REF,
        HOTFOLDERSERVER_SUBSCRIBE,
        HOTFOLDERSERVER_UNSUBSCRIBE,
        HOTFOLDERSERVER_ADD_HOTFOLDER,
        HOTFOLDERSERVER_UPDATE_HOTFOLDER,
        HOTFOLDERSERVER_DELETE_HOTFOLDERS,
        HOTFOLDERSERVER_ENABLE_FILESHARING
    }
    // Enumerations.
    public enum PrivilegeSource {
        /// <summary>
        /// As the first member, Domain is 0 and is also the value of default(PrivilegeSource) and
        /// of an unset field of this type.
        /// </summary>
        Domain,
        LocalGroup
    };
    /// <summary>
    /// Operators is 0 and so is the default value. Custom and Domain come last, after the named
    /// built-in groups.
    /// </summary>
    public enum GroupName {
        Operators,
        CentralOperators,
        KeyOperators,
        MaintenanceOperators,
        Administrators,
        ExtendedMaintenanceOperators,
        Service,
        MediaValidation,
        Manufacturing,
        Custom,
        Domain
    };
    /// <summary>
    /// Lists of these values come back in the success callbacks of IAuthenticationReplyHandler and
    /// IChangePasswordReplyHandler. A successful login or password change can therefore carry
    /// several messages.
    /// </summary>
    public enum UserMessage {
        DefaultPassword,
        PasswordComplexity,
        OldPassword
    }
    /// <summary>
    /// IUsersAndGroupsServer.CheckPasswordComplexity returns a list of these values, so one
    /// password can be reported as breaking several rules at once.
    /// </summary>
    public enum PasswordComplexityError {
        TooShort,
        MissingMixedCase,
        InsufficientNumerics,
        InsufficientSpecialCharacters,
        NotTypableInLocalUserInterface
    }
    /// <summary>
    /// This is the return type of IUsersAndGroupsServer.ValidateNetworkUsername. Ok is 0, and each
    /// other member names a reason for failure.
    /// </summary>
    public enum ValidateNetworkUsernameResult {
        Ok,
        FailedReservedAccount,
        FailedInvalidCharacters,
        FailedOtherError
    }
    /// <summary>
    /// IHotfolderReplyHandler.Done delivers one of these values for every hotfolder add, update,
    /// delete and file-sharing change. Ok is 0 and the default.
    /// </summary>
    public enum HotfolderResult {
        Ok,
        NotEnabled,
        Exists,
        AccessDenied,
        InvalidName,
        InvalidUser,
        InvalidDirectory,
        FailedOtherError
    };
    /// <summary>
    /// PasswordOk is 0, so an uninitialised value of this type reads as success.
    /// </summary>
    public enum PasswordCheckResult {
        PasswordOk,
        PasswordInvalid,
        OtpExpired,
        OtpPhony
    };
    /// <summary>
    /// The synchronous import and export calls of IEmailAddressServer return this type. NoError is
    /// 0; the other members separate syntax, read and write failures.
    /// </summary>
    public enum Result {
        NoError,
        SyntaxError,
        ReadError,
        WriteError
    };
    // Interfaces.
    public interface IAAService {
        /// <summary>
        /// This is the only shown way to get an IServerSession, which gives access to every other
        /// server interface in this file. Call it first, and end the session later with
        /// IServerSession.Unregister.
        /// </summary>
        IServerSession RegisterClient(string name );
        /// <summary>
        /// The settings server is reached by name from here, outside any session.
        /// </summary>
        ISettings GetSettingsServer(string name );
    }
    /// <summary>
    /// The outcome of IDomainConfigurator.AuthenticateUser arrives through exactly one of these two
    /// methods. The success path carries the user's group list (memberOf) and e-mail address; the
    /// failure path carries a DomainOperationResult.
    /// </summary>
    public interface IAuthenticateUserReplyHandler {
        void Success(string userPrincipalName, string domainName, string userDisplayName, string fullyQualifiedDomainName, List<string> memberOf, string emailAddress );
        void Failed(string userPrincipalName, string domainName, DomainOperationResult result );
    }
    /// <summary>
    /// Both LogInUserAtMachine and both forms of AuthenticateUserNotAtMachine's asynchronous call
    /// answer through this handler. On success it receives the logged-in user and any UserMessage
    /// values.
    /// </summary>
    public interface IAuthenticationReplyHandler {
        void Succeeded(Ixvera.IFace.Userlogin.LoggedInUser info, List<UserMessage> messages );
        void Failed(AuthenticationFailureReason reason );
    }
    /// <summary>
    /// ChangePassword and ResetPassword on IUsersAndGroupsServer both report through this handler.
    /// </summary>
    public interface IChangePasswordReplyHandler {
        void Succeeded(List<UserMessage> messages );
        void Failed(ChangePasswordFailureReason reason );
    }
    /// <summary>
    /// Its methods return directly rather than through reply handlers, so every call here completes
    /// before returning.
    /// </summary>
    public interface IClusterSecurityServer {
        string GetName();
        KeyMaterial GetKeyMaterial();
        /// <summary>
        /// Exporting takes the receiver's KeyMaterial, which that side gets from its own
        /// GetKeyMaterial. Importing takes the ClusterInfo produced by the export together with the
        /// sender's public key.
        /// </summary>
        ClusterInfoResult ExportClusterInfoForKeyExchange(KeyMaterial receiverKeyMaterial );
        ClusterResult ImportClusterInfoFromKeyExchange(ClusterInfo keyExchange, string senderPublicKey );
        /// <summary>
        /// GenerateNewClusterInfo returns a ClusterInfo that ImportClusterInfo can later accept;
        /// generating one does not import it.
        /// </summary>
        ClusterInfo GenerateNewClusterInfo();
        ClusterResult ImportClusterInfo(ClusterInfo key );
        string SignData(string data );
        /// <summary>
        /// IsSignatureValid checks a signature string of the kind SignData returns against the
        /// given data.
        /// </summary>
        bool IsSignatureValid(string data, string expectedSignature );
        /// <summary>
        /// EncryptData and DecryptData both take a dataPurpose string. Decryption reports its
        /// outcome as a DecryptResult rather than a plain string.
        /// </summary>
        string EncryptData(string data, string dataPurpose, bool compress );
        DecryptResult DecryptData(string data, string dataPurpose );
    }
    /// <summary>
    /// Every method except Unsubscribe takes a reply handler or an observer and returns void.
    /// Results of lookups, edits and tests arrive only through those handler objects.
    /// </summary>
    public interface IDomainConfigurator {
        /// <summary>
        /// Subscribe takes a client name, but Unsubscribe identifies the registration by the
        /// observer object alone. Keep the same instance to unsubscribe.
        /// </summary>
        void Subscribe(string clientName, IDomainNotifications observer );
        void Unsubscribe(IDomainNotifications observer );
        void GetDomainControllers(string fullyQualifiedDomainName, IGetDomainControllersReplyHandler replyHandler );
        void AddDomain(Domain domainToAdd, IEditDomainReplyHandler replyHandler );
        /// <summary>
        /// The domain's id is passed apart from the Domain value. IDomainNotifications reports ids
        /// the same way.
        /// </summary>
        void UpdateDomain(int id, Domain domainToUpdate, IEditDomainReplyHandler replyHandler );
        /// <summary>
        /// Deleting takes a list of ids and answers through the plain IReplyHandler, which carries
        /// no result value.
        /// </summary>
        void DeleteDomains(List<int> ids, IReplyHandler replyHandler );
        void TestDomain(string username, string plainTextPassword, string userId, Domain domainToTest, ITestDomainReplyHandler replyHandler );
        void AuthenticateUser(string username, string plainTextPassword, string domainName, IAuthenticateUserReplyHandler replyHandler );
        void GetEmailAddressWithoutLoggedInOperator(string filter, IGetEmailAddressesReplyHandler replyHandler );
        /// <summary>
        /// This differs from the "without" variant only in the extra principal name and password,
        /// which the call uses to act as the logged-in operator.
        /// </summary>
        void GetEmailAddressWithLoggedInOperator(string authenticationUserPrincipalName, string plainTextPassword, string filter, IGetEmailAddressesReplyHandler replyHandler );
        void GetDomainGroups(string domainName, string authenticationUserPrincipalName, string plainTextPassword, IGetDomainGroupsReplyHandler replyHandler );
    }
    /// <summary>
    /// Added and changed events carry an id together with the Domain. Removal carries only ids, as
    /// a list, so several domains can be reported in one call.
    /// </summary>
    public interface IDomainNotifications {
        void DomainAdded(int id, Domain addedDomain );
        void DomainChanged(int id, Domain changedDomain );
        void DomainsRemoved(List<int> ids );
    }
    public interface IEditDomainReplyHandler {
        void Done(EditDomainResult result );
    }
    public interface IEditGroupMembershipReplyHandler {
        void Done(EditGroupMembershipResult result );
    }
    public interface IEditGroupReplyHandler {
        void Done(EditGroupResult result );
    }
    public interface IEditUserReplyHandler {
        void Done(EditUserResult result );
    }
    /// <summary>
    /// Adding and deleting return nothing and take no handler. Import and export return a Result
    /// synchronously. Only GetEmailAddresses answers through a handler.
    /// </summary>
    public interface IEmailAddressServer {
        void AddEmailAddresses(List<EmailRecipient> addresses);
        void DeleteEmailAddresses(List<EmailRecipient> addresses);
        Result ImportEmailAddresses(string filepath);
        Result ExportEmailAddresses(string filepath);
        /// <summary>
        /// The result arrives through the handler's Failed or Succeeded. onlyCheckUserId narrows
        /// how the filter is applied.
        /// </summary>
        void GetEmailAddresses(string filter, bool onlyCheckUserId, IGetEmailAddressesReplyHandler replyHandler);
    }
    public interface IExternalUserReplyHandler {
        void Done(Ixvera.IFace.Userlogin.LoggedInUser user );
    }
    /// <summary>
    /// The parameter name states that the controller list is delivered already sorted.
    /// </summary>
    public interface IGetDomainControllersReplyHandler {
        void Done(List<DomainController> sortedControllers );
    }
    public interface IGetDomainGroupsReplyHandler {
        void Done(GetDomainGroupsResult result );
    }
    /// <summary>
    /// Both IEmailAddressServer.GetEmailAddresses and the two e-mail lookups on IDomainConfigurator
    /// answer through this handler.
    /// </summary>
    public interface IGetEmailAddressesReplyHandler
    {
        void Failed(DomainOperationResult result);
        void Succeeded(List<EmailRecipient> emailAddresses);
    }
    /// <summary>
    /// Hotfolder events are keyed by int id. Stop and removal carry only the id, while add and
    /// change also carry the Hotfolder value. The two file-sharing events mirror the two flags of
    /// IHotfolderServer.EnableFilesharing.
    /// </summary>
    public interface IHotfolderNotifications {
        void HotfolderAdded(int hotfolderId, Hotfolder hotfolder );
        void HotfolderStopped(int hotfolderId );
        void HotfolderChanged(int hotfolderId, Hotfolder hotfolder );
        void HotfolderRemoved(int hotfolderId );
        void SmbFilesharingEnabledChanged(bool enabled );
        void WebdavFilesharingEnabledChanged(bool enabled );
    }
    public interface IHotfolderReplyHandler {
        void Done(HotfolderResult result );
    }
    public interface IHotfolderServer {
        void Subscribe(IHotfolderNotifications observer );
        void Unsubscribe(IHotfolderNotifications observer );
        /// <summary>
        /// restrictToGroupId is passed alongside accessEveryone; both travel with every add and
        /// update.
        /// </summary>
        void AddHotfolder(string name, string automatedWorkflowName, bool accessEveryone, int restrictToGroupId, IHotfolderReplyHandler replyHandler );
        void UpdateHotfolder(int hotfolderId, string name, string automatedWorkflowName, bool accessEveryone, int restrictToGroupId, IHotfolderReplyHandler replyHandler );
        void DeleteHotfolders(List<int> hotfolderIds, IHotfolderReplyHandler replyHandler );
        /// <summary>
        /// Both sharing flags are set in one call, and the outcome arrives as a HotfolderResult on
        /// the handler.
        /// </summary>
        void EnableFilesharing(bool smbFilesharingEnabled, bool webdavFilesharingEnabled, IHotfolderReplyHandler replyHandler );
    }
    /// <summary>
    /// This interface combines the Userlogin and Datetime broker interfaces and adds the broker for
    /// this interface as the Aai property. An implementer must supply all three.
    /// </summary>
    public interface IInterfaceBrokers : Ixvera.IFace.Userlogin.IInterfaceBrokers, Ixvera.IFace.Datetime.IInterfaceBrokers {
        InterfaceBroker Aai {get;}
    }
    /// <summary>
    /// Every method here is synchronous. Stored passwords are handled as strings whose
    /// EncryptionType GetEncryptionType can report.
    /// </summary>
    public interface IPasswordHandler {
        /// <summary>
        /// The encryption type is chosen by the caller for each call. ValidatePassword then
        /// compares a plain-text password against the stored encrypted string.
        /// </summary>
        string Encrypt(string plainTextPassword, EncryptionType encryptionType );
        string Decrypt(string twoWayEncryptedPassword );
        bool ValidatePassword(string plainTextPassword, string encryptedPassword );
        EncryptionType GetEncryptionType(string encryptedPassword );
    }
    /// <summary>
    /// Done carries no value, so callers that use this handler learn only that the operation
    /// finished.
    /// </summary>
    public interface IReplyHandler {
        void Done();
    }
    /// <summary>
    /// Every getter returns a server interface scoped to this session. The session itself comes
    /// from IAAService.RegisterClient.
    /// </summary>
    public interface IServerSession {
        void Unregister();
        IPasswordHandler GetPasswordHandler();
        IUsersAndGroupsServer GetUsersAndGroupsServer();
        IClusterSecurityServer GetClusterSecurityServer();
        IEmailAddressServer GetEmailAddressServer();
        IDomainConfigurator GetDomainConfigurator();
        IHotfolderServer GetHotfolderServer();
    }
    /// <summary>
    /// Reads and writes work on lists, so many keys can be fetched or updated in a single call.
    /// </summary>
    public interface ISettings {
        List<SettingItem> GetSetting(List<string> keys );
        void SetSetting(List<SettingItem> items );
        PossibleValues GetPossibleValues(string key );
    }
    public interface ITestDomainReplyHandler {
        /// <summary>
        /// One domain test reports three separate outcomes: authentication, group lookup and e-mail
        /// lookup. Each outcome has its own DomainOperationResult, followed by the values retrieved
        /// for it, so one step can fail while another succeeds.
        /// </summary>
        void Done(DomainOperationResult authenticationResult, string retrievedDisplayName, int retrievedNofGroupsUserIsMemberOf, string firstGroupUserIsMemberOf, DomainOperationResult getDomainGroupsResult, int retrievedTotalNofDomainGroups,DomainGroup firstDomainGroup, DomainOperationResult getEmailAddressResult, List<EmailRecipient> retrievedEmailAddresses );
    }
    public interface ITestNfcCardPinCodeReplyHandler {
        void Done(DomainOperationResult result );
    }
    /// <summary>
    /// NFC card tests return a list of results. The smart-card handler below returns a single
    /// result.
    /// </summary>
    public interface ITestNfcCardReplyHandler {
        void Done(List<TestNfcCardResult> results );
    }
    public interface ITestSmartCardReplyHandler {
        void Done(TestSmartCardResult result );
    }
    /// <summary>
    /// The settings callbacks match the server's setters one to one: each of the fifteen Set
    /// methods in IUsersAndGroupsServer has a member here with the same name stem ending in Changed
    /// and the same parameters.
    /// </summary>
    public interface IUsersAndGroupsNotifications {
        void LocalUsersAdded(List<LocalUser> addedUsers );
        /// <summary>
        /// Changes for users and groups carry a whole replacement object, while removals carry only
        /// id lists.
        /// </summary>
        void LocalUserChanged(LocalUser newUserWithSameId );
        void LocalUsersRemoved(List<int> userIds );
        /// <summary>
        /// This reports a card reader's status together with the reader id and the current users on
        /// cards.
        /// </summary>
        void CardStatusChanged(CardStatus status, string readerId, List<CardUser> currentUsersOnCards );
        void UserGroupMembershipChanged(int userId, List<int> memberOfGroups );
        void GroupsAdded(List<Group> addedGroups );
        void GroupChanged(Group newGroupWithSameId );
        void GroupsRemoved(List<int> groupIds );
        void UserAtMachineLoggedIn(Ixvera.IFace.Userlogin.LoggedInUser user );
        void UserAtMachineLoggedOut(Ixvera.IFace.Userlogin.LoggedInUser user );
        void AuthenticationModeChanged(AuthenticationMode mode );
        void UserSessionTimerExpirationChanged(bool enabled );
        void UserSessionTimeoutChanged(int timeout );
        void DisableUserAfterTooManyFailedPasswordAttemptsChanged(bool enabled );
        void MaxNofFailedPasswordAttemptsChanged(int max );
        void RequireFullyQualifiedJobOwnerChanged(bool requireFullyQualifiedJobOwner );
        void CheckPasswordComplexityChanged(bool enabled );
        void PasswordMinLengthChanged(int minLength );
        void PasswordRequireMixedChanged(bool required );
        void PasswordMinDigitsChanged(int minDigits );
        void PasswordMinSpecialChanged(int minSpecial );
        void PasswordWarnAgeDaysChanged(int warnAgeDays );
        void GroupForSmartCardUsersFromUnknownDomainChanged(bool enabled, int groupId );
        void EnableSmartCardPinCodeChanged(bool enabled );
        void EnableNfcCardPinCodeChanged(bool enabled );
    }
    /// <summary>
    /// Most user and group edits return void and answer through a reply handler. Only a few members
    /// return a value directly, such as CreateNonce, the Sync authentication call and the access
    /// and validation checks.
    /// </summary>
    public interface IUsersAndGroupsServer {
        /// <summary>
        /// The same observer instance must be passed to Unsubscribe, because that is the only
        /// argument it takes.
        /// </summary>
        void Subscribe(IUsersAndGroupsNotifications observer );
        void Unsubscribe(IUsersAndGroupsNotifications observer );
        void AddLocalUser(LocalUser userToAdd, IEditUserReplyHandler replyHandler );
        void RemoveLocalUsers(List<int> userIds, IReplyHandler replyHandler );
        void UpdateLocalUser(LocalUser userToUpdate, IEditUserReplyHandler replyHandler );
        void SetLocalUserGroupMembership(int userId, List<int> memberOfGroups, IEditGroupMembershipReplyHandler replyHandler );
        void SetGroupMembers(int groupId, List<int> usersInGroup, IEditGroupMembershipReplyHandler replyHandler );
        void AddGroup(Group groupToAdd, IEditGroupReplyHandler replyHandler );
        void RemoveGroups(List<int> groupIds, IReplyHandler replyHandler );
        void UpdateGroup(Group groupToUpdate, IEditGroupReplyHandler replyHandler );
        /// <summary>
        /// minimalPrivileges is passed with the credentials, and the outcome comes back through
        /// IAuthenticationReplyHandler.
        /// </summary>
        void LogInUserAtMachine(Ixvera.IFace.Userlogin.UserLoginId user, string plainTextPassword, List<Ixvera.IFace.Userlogin.Privilege> minimalPrivileges, IAuthenticationReplyHandler replyHandler );
        void LogInExternalUserAtMachine(Ixvera.IFace.Userlogin.LoggedInUser user, IExternalUserReplyHandler replyHandler );
        /// <summary>
        /// Log-out and activity reports identify the login by an int session id, not by the user.
        /// </summary>
        void LogOutUserAtMachine(int sessionId, IReplyHandler replyHandler );
        void ReportActivityAtMachine(int sessionId );
        string CreateNonce(Ixvera.IFace.Userlogin.UserLoginId user );
        /// <summary>
        /// This has the same inputs as the Sync form below plus a handler. The Sync form returns an
        /// AuthenticateUserNotAtMachineResult instead.
        /// </summary>
        void AuthenticateUserNotAtMachine(Ixvera.IFace.Userlogin.UserLoginId user, string hostname, string plainTextPassword, List<Ixvera.IFace.Userlogin.Privilege> minimalPrivileges, IAuthenticationReplyHandler replyHandler );
        AuthenticateUserNotAtMachineResult AuthenticateUserNotAtMachineSync(Ixvera.IFace.Userlogin.UserLoginId user, string hostname, string plainTextPassword, List<Ixvera.IFace.Userlogin.Privilege> minimalPrivileges );
        bool IsAnyUserAllowedToAccessJob();
        bool IsUserAllowedToAccessJob(Ixvera.IFace.Userlogin.LoggedInUser user, string jobOwnerUserName );
        void ChangePassword(Ixvera.IFace.Userlogin.UserLoginId user, string plainTextCurrentPassword, string plainTextNewPassword, IChangePasswordReplyHandler replyHandler );
        /// <summary>
        /// The token returned here can later be checked with IsPasswordResetTokenValid.
        /// ResetPassword takes only the user and the new password.
        /// </summary>
        string GetPasswordResetToken(Ixvera.IFace.Userlogin.UserLoginId user );
        bool IsPasswordResetTokenValid(Ixvera.IFace.Userlogin.UserLoginId user, string checkedToken );
        void ResetPassword(Ixvera.IFace.Userlogin.UserLoginId user, string plainTextNewPassword, IChangePasswordReplyHandler replyHandler );
        /// <summary>
        /// This call is synchronous and returns every PasswordComplexityError found for the given
        /// password.
        /// </summary>
        List<PasswordComplexityError> CheckPasswordComplexity(string plainTextPassword );
        string GetUserPrincipalName(LocalUser user );
        ValidateNetworkUsernameResult ValidateNetworkUsername(string userName );
        // Set functions for AAI settings.
        void SetAuthenticationMode(AuthenticationMode mode );
        /// <summary>
        /// Each setter returns void and takes no handler. Every one has a matching Changed callback
        /// on IUsersAndGroupsNotifications.
        /// </summary>
        void SetUserSessionTimerExpirationEnabled(bool enabled );
        void SetUserSessionTimeout(int timeout );
        void SetDisableUserAfterTooManyFailedPasswordAttempts(bool enabled );
        void SetMaxNofFailedPasswordAttempts(int max );
        void SetRequireFullyQualifiedJobOwner(bool requireFullyQualifiedJobOwner );
        void SetCheckPasswordComplexityEnabled(bool enabled );
        void SetPasswordMinLength(int minLength );
        void SetPasswordRequireMixed(bool required );
        void SetPasswordMinDigits(int minDigits );
        void SetPasswordMinSpecial(int minSpecial );
        void SetPasswordWarnAgeDays(int warnAgeDays );
        void SetGroupForSmartCardUsersFromUnknownDomain(bool enabled, int groupId );
        void SetEnableSmartCardPinCode(bool enabled );
        /// <summary>
        /// The smart-card test takes the card's principal name, certificate hash and subject, plus
        /// the PIN and unknown-domain settings to apply. Its answer comes back through
        /// ITestSmartCardReplyHandler.
        /// </summary>
        void TestSmartCard(string userPrincipalName, string certificateHash, string certificateSubject, bool requirePinCode, bool acceptCardsFromUnknownDomains, int groupForCardsFromUnknownDomains, string plainTextPassword, ITestSmartCardReplyHandler testSmartCardReplyHandler );
        void SetEnableNfcCardPinCode(bool enabled );
        /// <summary>
        /// The NFC card test identifies the card by a formatted UID string. The PIN-code test
        /// identifies the user by UserLoginId.
        /// </summary>
        void TestNfcCard(string formattedUid, ITestNfcCardReplyHandler replyHandler );
        void TestNfcCardPinCode(Ixvera.IFace.Userlogin.UserLoginId userId, string plainTextPinCode, ITestNfcCardPinCodeReplyHandler replyHandler );
    }
}
