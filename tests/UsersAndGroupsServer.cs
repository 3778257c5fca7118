/*
 * Serves users, groups, logins and password handling from in-memory dictionaries, and announces
 * each change to subscribed observers before the reply handler is called. Users and groups draw
 * ids from one shared counter, while passwords live in their own dictionary keyed by login name,
 * so logins, changes and resets work on that key. Logins store sessions numbered from 100;
 * authentication not at the machine answers with a fixed session and stores nothing. The settings
 * setters keep no state and only notify, and the card tests build results from fixed rules on
 * their arguments.
 */
using System.Collections.Generic;
using System.Linq;
using Ixvera.IFace.Aai;
using Userlogin = Ixvera.IFace.Userlogin;

namespace Security.Tests
{
	/// <summary>
	/// The tests' IUsersAndGroupsServer: keeps users, groups and logins, answers through the reply
	/// handlers and tells its observers of each change.
	/// </summary>
	class UsersAndGroupsServer : IUsersAndGroupsServer
	{
		readonly List<IUsersAndGroupsNotifications> mObservers = new List<IUsersAndGroupsNotifications>();
		readonly Dictionary<int, LocalUser> mUsers = new Dictionary<int, LocalUser>();
		readonly Dictionary<int, Group> mGroups = new Dictionary<int, Group>();
		readonly Dictionary<int, Userlogin.LoggedInUser> mSessions = new Dictionary<int, Userlogin.LoggedInUser>();
		/// <summary>
		/// Password per login key, written on add, change and reset and read by every login check.
		/// </summary>
		readonly Dictionary<string, string> mPasswords = new Dictionary<string, string>();
		/// <summary>
		/// Shared by AddLocalUser and AddGroup, so a user and a group never get the same id: one
		/// user then one group gives ids 1 and 2.
		/// </summary>
		int mNextId = 1;
		/// <summary>
		/// Every reported session id in call order, repeats kept, since ReportActivityAtMachine
		/// only appends.
		/// </summary>
		public readonly List<int> Activity = new List<int>();

		void Notify(System.Action<IUsersAndGroupsNotifications> notification) { mObservers.ForEach(notification); }
		/// <summary>
		/// The login key is the custom name for Custom users and the enum member's name otherwise;
		/// both overloads apply the same rule so a stored user and a login id for it agree.
		/// </summary>
		static string Key(Userlogin.UserLoginId user) { return user.Name == Userlogin.UserName.Custom ? user.CustomName : user.Name.ToString(); }
		static string Key(LocalUser user) { return user.Name == Userlogin.UserName.Custom ? user.CustomName : user.Name.ToString(); }

		public void Subscribe(IUsersAndGroupsNotifications observer) { mObservers.Add(observer); }
		public void Unsubscribe(IUsersAndGroupsNotifications observer) { mObservers.Remove(observer); }

		public void AddLocalUser(LocalUser userToAdd, IEditUserReplyHandler replyHandler)
		{
			// Users are unique by key; a duplicate replies UserAlreadyExists before anything is
			// stored or announced.
			if (mUsers.Values.Any(u => Key(u) == Key(userToAdd)))
			{
				replyHandler.Done(EditUserResult.UserAlreadyExists);
				return;
			}
			// The stored user is a new LocalUser built from the input with the next id, and its
			// password is filed under its key.
			var added = new LocalUser(userToAdd) { Id = mNextId++ };
			mUsers[added.Id.Value] = added;
			mPasswords[Key(added)] = added.Password;
			Notify(o => o.LocalUsersAdded(new List<LocalUser> { added }));
			replyHandler.Done(EditUserResult.Success);
		}

		public void RemoveLocalUsers(List<int> userIds, IReplyHandler replyHandler)
		{
			// Ids that are not present are skipped by Remove, yet observers still receive the
			// whole list as given.
			userIds.ForEach(id => mUsers.Remove(id));
			Notify(o => o.LocalUsersRemoved(userIds));
			replyHandler.Done();
		}

		public void UpdateLocalUser(LocalUser userToUpdate, IEditUserReplyHandler replyHandler)
		{
			// An update needs an id that is already stored; the given object then replaces the
			// entry as it is.
			if (!userToUpdate.HasId || !mUsers.ContainsKey(userToUpdate.Id.Value))
			{
				replyHandler.Done(EditUserResult.UserNotFound);
				return;
			}
			mUsers[userToUpdate.Id.Value] = userToUpdate;
			Notify(o => o.LocalUserChanged(userToUpdate));
			replyHandler.Done(EditUserResult.Success);
		}

		public void SetLocalUserGroupMembership(int userId, List<int> memberOfGroups, IEditGroupMembershipReplyHandler replyHandler)
		{
			// Only the user is checked; the group ids go to observers as given.
			if (!mUsers.ContainsKey(userId))
			{
				replyHandler.Done(EditGroupMembershipResult.UserNotFound);
				return;
			}
			Notify(o => o.UserGroupMembershipChanged(userId, memberOfGroups));
			replyHandler.Done(EditGroupMembershipResult.Success);
		}

		public void SetGroupMembers(int groupId, List<int> usersInGroup, IEditGroupMembershipReplyHandler replyHandler)
		{
			if (!mGroups.ContainsKey(groupId))
			{
				replyHandler.Done(EditGroupMembershipResult.GroupNotFound);
				return;
			}
			// One notification per user, each naming only this group; an empty user list sends
			// none but still replies Success.
			usersInGroup.ForEach(userId => Notify(o => o.UserGroupMembershipChanged(userId, new List<int> { groupId })));
			replyHandler.Done(EditGroupMembershipResult.Success);
		}

		public void AddGroup(Group groupToAdd, IEditGroupReplyHandler replyHandler)
		{
			// A group counts as a duplicate only when both Name and CustomName match.
			if (mGroups.Values.Any(g => g.Name == groupToAdd.Name && g.CustomName == groupToAdd.CustomName))
			{
				replyHandler.Done(EditGroupResult.GroupAlreadyExists);
				return;
			}
			var added = new Group(groupToAdd) { Id = mNextId++ };
			mGroups[added.Id.Value] = added;
			Notify(o => o.GroupsAdded(new List<Group> { added }));
			replyHandler.Done(EditGroupResult.Success);
		}

		public void RemoveGroups(List<int> groupIds, IReplyHandler replyHandler)
		{
			groupIds.ForEach(id => mGroups.Remove(id));
			Notify(o => o.GroupsRemoved(groupIds));
			replyHandler.Done();
		}

		public void UpdateGroup(Group groupToUpdate, IEditGroupReplyHandler replyHandler)
		{
			if (!groupToUpdate.HasId || !mGroups.ContainsKey(groupToUpdate.Id.Value))
			{
				replyHandler.Done(EditGroupResult.GroupNotFound);
				return;
			}
			mGroups[groupToUpdate.Id.Value] = groupToUpdate;
			Notify(o => o.GroupChanged(groupToUpdate));
			replyHandler.Done(EditGroupResult.Success);
		}

		public void LogInUserAtMachine(Userlogin.UserLoginId user, string plainTextPassword, List<Userlogin.Privilege> minimalPrivileges, IAuthenticationReplyHandler replyHandler)
		{
			string password;
			// An unknown key fails as UserDoesNotExist and a wrong password as InvalidCredentials,
			// so the two are told apart here.
			if (!mPasswords.TryGetValue(Key(user), out password))
			{
				replyHandler.Failed(AuthenticationFailureReason.UserDoesNotExist);
				return;
			}
			if (password != plainTextPassword)
			{
				replyHandler.Failed(AuthenticationFailureReason.InvalidCredentials);
				return;
			}
			// Session ids start at 100 and follow the number of stored sessions: the first login
			// gets 100, the second 101. The requested minimal privileges become the session's
			// privileges.
			var loggedIn = new Userlogin.LoggedInUser { SessionId = 100 + mSessions.Count, UserPrincipalName = Key(user), Privileges = minimalPrivileges };
			mSessions[loggedIn.SessionId] = loggedIn;
			Notify(o => o.UserAtMachineLoggedIn(loggedIn));
			// A stored password under eight characters adds PasswordComplexity and OldPassword
			// messages; longer ones get an empty list.
			replyHandler.Succeeded(loggedIn, password.Length < 8 ? new List<UserMessage> { UserMessage.PasswordComplexity, UserMessage.OldPassword } : new List<UserMessage>());
		}

		public void LogInExternalUserAtMachine(Userlogin.LoggedInUser user, IExternalUserReplyHandler replyHandler)
		{
			// External users are not checked against any password; they get a session id the same
			// way as local logins and are announced likewise.
			var loggedIn = new Userlogin.LoggedInUser(user) { SessionId = 100 + mSessions.Count };
			mSessions[loggedIn.SessionId] = loggedIn;
			Notify(o => o.UserAtMachineLoggedIn(loggedIn));
			replyHandler.Done(loggedIn);
		}

		public void LogOutUserAtMachine(int sessionId, IReplyHandler replyHandler)
		{
			Userlogin.LoggedInUser user;
			// An unknown session id sends no notification, but the reply handler is still called.
			if (mSessions.Remove(sessionId, out user))
			{
				Notify(o => o.UserAtMachineLoggedOut(user));
			}
			replyHandler.Done();
		}

		public void ReportActivityAtMachine(int sessionId) { Activity.Add(sessionId); }

		public string CreateNonce(Userlogin.UserLoginId user) { return "nonce:" + Key(user); }

		public void AuthenticateUserNotAtMachine(Userlogin.UserLoginId user, string hostname, string plainTextPassword, List<Userlogin.Privilege> minimalPrivileges, IAuthenticationReplyHandler replyHandler)
		{
			// The handler form runs the synchronous check and maps its result, reading FailReason
			// only on failure, where the check sets it.
			AuthenticateUserNotAtMachineResult result = AuthenticateUserNotAtMachineSync(user, hostname, plainTextPassword, minimalPrivileges);
			if (result.Succeeded)
				replyHandler.Succeeded(result.Info, result.Messages);
			else
				replyHandler.Failed(result.FailReason.Value);
		}

		public AuthenticateUserNotAtMachineResult AuthenticateUserNotAtMachineSync(Userlogin.UserLoginId user, string hostname, string plainTextPassword, List<Userlogin.Privilege> minimalPrivileges)
		{
			string password;
			// Unknown users and wrong passwords both give InvalidCredentials, unlike
			// LogInUserAtMachine.
			if (!mPasswords.TryGetValue(Key(user), out password) || password != plainTextPassword)
			{
				return new AuthenticateUserNotAtMachineResult { Succeeded = false, FailReason = AuthenticationFailureReason.InvalidCredentials };
			}
			// Success always carries session 200 and a DefaultPassword message; the principal name
			// is the key, an at sign and the hostname, and no session is stored or announced.
			return new AuthenticateUserNotAtMachineResult
			{
				Succeeded = true,
				SessionId = 200,
				Info = new Userlogin.LoggedInUser { SessionId = 200, UserPrincipalName = Key(user) + "@" + hostname, Privileges = minimalPrivileges },
				Messages = new List<UserMessage> { UserMessage.DefaultPassword }
			};
		}

		/// <summary>
		/// True once any login session is stored; the fixed session from
		/// AuthenticateUserNotAtMachineSync does not count.
		/// </summary>
		public bool IsAnyUserAllowedToAccessJob() { return mSessions.Count > 0; }

		public bool IsUserAllowedToAccessJob(Userlogin.LoggedInUser user, string jobOwnerUserName)
		{
			// The job owner's own session, or any session with the ManageJobs privilege, may
			// access the job.
			return user.UserPrincipalName == jobOwnerUserName || user.Privileges.Contains(Userlogin.Privilege.ManageJobs);
		}

		public void ChangePassword(Userlogin.UserLoginId user, string plainTextCurrentPassword, string plainTextNewPassword, IChangePasswordReplyHandler replyHandler)
		{
			string password;
			// The current password is checked here; ResetPassword then checks the user again and
			// stores the new one.
			if (!mPasswords.TryGetValue(Key(user), out password))
				replyHandler.Failed(ChangePasswordFailureReason.UserNotFound);
			else if (password != plainTextCurrentPassword)
				replyHandler.Failed(ChangePasswordFailureReason.InvalidOriginalPassword);
			else
				ResetPassword(user, plainTextNewPassword, replyHandler);
		}

		public string GetPasswordResetToken(Userlogin.UserLoginId user) { return "reset:" + Key(user); }

		/// <summary>
		/// Tokens are derived from the key alone, so a token is valid exactly when it equals what
		/// GetPasswordResetToken returns for the same user.
		/// </summary>
		public bool IsPasswordResetTokenValid(Userlogin.UserLoginId user, string checkedToken) { return checkedToken == GetPasswordResetToken(user); }

		public void ResetPassword(Userlogin.UserLoginId user, string plainTextNewPassword, IChangePasswordReplyHandler replyHandler)
		{
			if (!mPasswords.ContainsKey(Key(user)))
			{
				replyHandler.Failed(ChangePasswordFailureReason.UserNotFound);
				return;
			}
			mPasswords[Key(user)] = plainTextNewPassword;
			// The new password is stored even when it fails the complexity check, which only adds
			// a PasswordComplexity message to the success reply.
			replyHandler.Succeeded(CheckPasswordComplexity(plainTextNewPassword).Count > 0 ? new List<UserMessage> { UserMessage.PasswordComplexity } : new List<UserMessage>());
		}

		public List<PasswordComplexityError> CheckPasswordComplexity(string plainTextPassword)
		{
			var errors = new List<PasswordComplexityError>();
			// abc yields TooShort and InsufficientNumerics; an eight-character password with a
			// digit yields neither.
			if (plainTextPassword.Length < 8)
				errors.Add(PasswordComplexityError.TooShort);
			if (!plainTextPassword.Any(char.IsDigit))
				errors.Add(PasswordComplexityError.InsufficientNumerics);
			return errors;
		}

		/// <summary>
		/// Lower-cased key plus a fixed domain suffix; TestSmartCard treats principal names ending
		/// in that suffix as known.
		/// </summary>
		public string GetUserPrincipalName(LocalUser user) { return Key(user).ToLowerInvariant() + "@printer.local"; }

		public ValidateNetworkUsernameResult ValidateNetworkUsername(string userName)
		{
			// root is reserved; other names pass only if every character is a letter or digit, so
			// a name with an underscore fails.
			if (userName == "root")
				return ValidateNetworkUsernameResult.FailedReservedAccount;
			return userName.All(char.IsLetterOrDigit) ? ValidateNetworkUsernameResult.Ok : ValidateNetworkUsernameResult.FailedInvalidCharacters;
		}

		/// <summary>
		/// These setters keep no value; each only passes its argument to the observers.
		/// </summary>
		public void SetAuthenticationMode(AuthenticationMode mode) { Notify(o => o.AuthenticationModeChanged(mode)); }
		public void SetUserSessionTimerExpirationEnabled(bool enabled) { Notify(o => o.UserSessionTimerExpirationChanged(enabled)); }
		public void SetUserSessionTimeout(int timeout) { Notify(o => o.UserSessionTimeoutChanged(timeout)); }
		public void SetDisableUserAfterTooManyFailedPasswordAttempts(bool enabled) { Notify(o => o.DisableUserAfterTooManyFailedPasswordAttemptsChanged(enabled)); }
		public void SetMaxNofFailedPasswordAttempts(int max) { Notify(o => o.MaxNofFailedPasswordAttemptsChanged(max)); }
		public void SetRequireFullyQualifiedJobOwner(bool requireFullyQualifiedJobOwner) { Notify(o => o.RequireFullyQualifiedJobOwnerChanged(requireFullyQualifiedJobOwner)); }
		public void SetCheckPasswordComplexityEnabled(bool enabled) { Notify(o => o.CheckPasswordComplexityChanged(enabled)); }
		public void SetPasswordMinLength(int minLength) { Notify(o => o.PasswordMinLengthChanged(minLength)); }
		public void SetPasswordRequireMixed(bool required) { Notify(o => o.PasswordRequireMixedChanged(required)); }
		public void SetPasswordMinDigits(int minDigits) { Notify(o => o.PasswordMinDigitsChanged(minDigits)); }
		public void SetPasswordMinSpecial(int minSpecial) { Notify(o => o.PasswordMinSpecialChanged(minSpecial)); }
		public void SetPasswordWarnAgeDays(int warnAgeDays) { Notify(o => o.PasswordWarnAgeDaysChanged(warnAgeDays)); }
		public void SetGroupForSmartCardUsersFromUnknownDomain(bool enabled, int groupId) { Notify(o => o.GroupForSmartCardUsersFromUnknownDomainChanged(enabled, groupId)); }
		public void SetEnableSmartCardPinCode(bool enabled) { Notify(o => o.EnableSmartCardPinCodeChanged(enabled)); }
		public void SetEnableNfcCardPinCode(bool enabled) { Notify(o => o.EnableNfcCardPinCodeChanged(enabled)); }

		public void TestSmartCard(string userPrincipalName, string certificateHash, string certificateSubject, bool requirePinCode, bool acceptCardsFromUnknownDomains, int groupForCardsFromUnknownDomains, string plainTextPassword, ITestSmartCardReplyHandler testSmartCardReplyHandler)
		{
			bool known = userPrincipalName.EndsWith("@printer.local");
			// The PIN counts as valid when none is required or the password equals the fixed test
			// PIN; otherwise InvalidCredentials is given as the reason.
			var result = new TestSmartCardResult { PinValid = !requirePinCode || plainTextPassword == "1234" };
			if (!result.PinValid)
				result.PinFailReason = AuthenticationFailureReason.InvalidCredentials;
			// A known user gets domain privileges with the certificate subject as display name and
			// fixed group details; an unknown one gets the given local group only if such cards
			// are accepted, else neither is set.
			if (known)
			{
				result.PrivilegeSource = PrivilegeSource.Domain;
				result.RetrievedDisplayName = certificateSubject;
				result.DomainAuthenticationResult = DomainOperationResult.Success;
				result.DomainName = "printer.local";
				result.RetrievedNofGroupsUserIsMemberOf = 2;
				result.FirstGroupUserIsMemberOf = "Operators";
			}
			else if (acceptCardsFromUnknownDomains)
			{
				result.PrivilegeSource = PrivilegeSource.LocalGroup;
				result.LocalGroupId = groupForCardsFromUnknownDomains;
			}
			// Observers see one card read with two users, the tested one and a guest; only a known
			// user's entry carries an expiration date. The reply follows this notification.
			Notify(o => o.CardStatusChanged(CardStatus.Read, "reader " + certificateHash, new List<CardUser>
			{
				new CardUser
				{
					UserPrincipalName = userPrincipalName,
					FullName = certificateSubject,
					CertificateHash = certificateHash,
					BeginDate = new Ixvera.IFace.Datetime.DateTime(new System.DateTime(2026, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)),
					ExpirationDate = known ? new Ixvera.IFace.Datetime.DateTime(new System.DateTime(2028, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)) : null
				},
				new CardUser { UserPrincipalName = "guest", FullName = "Guest" }
			}));
			testSmartCardReplyHandler.Done(result);
		}

		public void TestNfcCard(string formattedUid, ITestNfcCardReplyHandler replyHandler)
		{
			// Two results: a success naming the card by its uid, and a second domain where nothing
			// matched.
			replyHandler.Done(new List<TestNfcCardResult>
			{
				new TestNfcCardResult
				{
					DomainName = "printer.local",
					DomainAuthenticationResult = DomainOperationResult.Success,
					RetrievedUserPrincipalName = "card-" + formattedUid + "@printer.local",
					RetrievedDisplayName = "Card " + formattedUid,
					RetrievedNofGroupsUserIsMemberOf = 3,
					FirstGroupUserIsMemberOf = "Operators"
				},
				new TestNfcCardResult { DomainName = "other.local", DomainAuthenticationResult = DomainOperationResult.NoMatchingObjectsFound }
			});
		}

		public void TestNfcCardPinCode(Userlogin.UserLoginId userId, string plainTextPinCode, ITestNfcCardPinCodeReplyHandler replyHandler)
		{
			// The same fixed test PIN as in TestSmartCard decides success.
			replyHandler.Done(plainTextPinCode == "1234" ? DomainOperationResult.Success : DomainOperationResult.InvalidCredentials);
		}
	}
}
