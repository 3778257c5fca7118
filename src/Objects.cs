/*
 * Declares a module-name constant and the enumerations for authentication outcomes, domain
 * operations, user, group and domain edits, card status, encryption and clustering, with no logic
 * of its own. None of the enums sets explicit values, so each member's number is its position
 * counted from zero.
 */
using Ixvera.Proglibs.Ipc2;

/// <summary>
/// Declared outside the namespace, so it sits in the global namespace and is visible only inside
/// this assembly.
/// </summary>
internal struct Defines {
  public const string ModuleName = "AAI";
}

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// None is 0, so an unset field or default(AuthenticationMode) reads as None.
  /// </summary>
  public enum AuthenticationMode {
    None,
    ForcedLogin,
    LimitedAccess
  }

  /// <summary>
  /// Many member names repeat those of DomainOperationResult but at other numbers:
  /// NoServersDetected is 5 here and 1 there, so converting between the two must go by name, not by
  /// integer cast.
  /// </summary>
  public enum AuthenticationFailureReason {
    OtpPhony,
    OtpExpired,
    UserDisabled,
    UserDoesNotExist,
    InsufficientPrivileges,
    NoServersDetected,
    DomainNotFound,
    NoMatchingObjectsFound,
    ServerNotFound,
    ServerBusy,
    InvalidDnSyntax,
    InvalidAttributeSyntax,
    InvalidFilter,
    NoSuchObject,
    NoSuchAttribute,
    InappropriateAuthentication,
    InvalidCredentials,
    AuthMethodNotSupported,
    InappropriateMatching,
    ProtocolError,
    ResultsTooLarge,
    SaslBindInProgress,
    SizeLimitExceeded,
    StrongAuthenticationRequired,
    TimeLimitExceeded,
    Unavailable,
    UnwillingToPerform,
    UnableToRetrieveSearchBase,
    CriticalControlUnavailable,
    UnknownError,
    OperationDisabled,
    SamkeyAbsent,
    SamkeyInvalid,
    SamkeyExpired,
    CertificateNotFoundOnSmartCard,
    SmartCardBlocked,
    CertificateHasNoUpn,
    CertificateHasInvalidPurpose,
    CertificateNotTimeValid,
    CertificateChainInvalid,
    CertificateHasNoPrivateKey,
    NoIdentityCertificate
  }
  public enum ClusterResult {
    Success,
    InvalidParameters
  }

  public enum ChangePasswordFailureReason {
    InvalidOriginalPassword,
    UserNotFound,
    UserDisabled
  }
  public enum EditUserResult {
    Success,
    UserAlreadyExists,
    UserNotFound
  }

  public enum CardStatus {
    Reading,
    Read,
    Unreadable,
    Removed
  }

  public enum EditGroupResult {
    Success,
    GroupAlreadyExists,
    GroupNotFound
  }

  public enum EditGroupMembershipResult {
    Success,
    GroupNotFound,
    UserNotFound
  }

  public enum EditDomainResult {
    Success,
    FailedDuplicateName,
    FailedDomainNoLongerExists
  }

  public enum EncryptionType {
    OneWay,
    TwoWay
  }

  public enum DomainAuthenticationStrategy {
    CredentialsOfLoggedInOperator,
    Anonymous,
    AsSpecifiedInConfig
  }

  /// <summary>
  /// Success is 0; adding a member anywhere but the end renumbers every member after it.
  /// </summary>
  public enum DomainOperationResult {
    Success,
    NoServersDetected,
    DomainNotFound,
    NoMatchingObjectsFound,
    ServerNotFound,
    ServerBusy,
    InvalidDnSyntax,
    InvalidAttributeSyntax,
    InvalidFilter,
    NoSuchObject,
    NoSuchAttribute,
    InappropriateAuthentication,
    InvalidCredentials,
    AuthMethodNotSupported,
    InappropriateMatching,
    ProtocolError,
    ResultsTooLarge,
    SaslBindInProgress,
    SizeLimitExceeded,
    StrongAuthenticationRequired,
    TimeLimitExceeded,
    Unavailable,
    UnwillingToPerform,
    UnableToRetrieveSearchBase,
    CriticalControlUnavailable,
    UnknownError,
    OperationDisabled,
    CannotUseCredentialsOfLoggedInOperator
  }
}
