/*
 * Drives a users-and-groups server through a Remote connection and checks what comes back. Each
 * test builds a Service around a server, obtains the client side from
 * remote.Session.GetUsersAndGroupsServer(), and passes Recorder objects as reply handlers and
 * observers. Assertions then compare the recorded call names and arguments, in call order, against
 * expected values. Connect and User supply shared seed data. Subscribe must precede the actions
 * whose notifications are checked, and Unsubscribe is used to prove that later calls go
 * unrecorded. The last test attaches a TraceListener to see which calls show up in the trace
 * output.
 */
using System.Collections.Generic;
using System.Linq;
using Ixvera.IFace.Aai;
using Userlogin = Ixvera.IFace.Userlogin;
using Xunit;

namespace Security.Tests
{
	public class UsersAndGroupsTests
	{
		/// <summary>
		/// Shared login ids. The custom account carries its name in CustomName, while Administrator
		/// is identified by the enum value alone and leaves CustomName unset.
		/// </summary>
		static readonly Userlogin.UserLoginId Anna = new Userlogin.UserLoginId { Name = Userlogin.UserName.Custom, CustomName = "anna" };
		static readonly Userlogin.UserLoginId Admin = new Userlogin.UserLoginId { Name = Userlogin.UserName.Administrator };

		/// <summary>
		/// Builds an enabled LocalUser from a login id with no Id set, so the server assigns one on
		/// add. FullName is "Full " followed by the custom name.
		/// </summary>
		static LocalUser User(Userlogin.UserLoginId id, string password)
		{
			return new LocalUser { Name = id.Name, CustomName = id.CustomName, Password = password, FullName = "Full " + id.CustomName, Enabled = true };
		}

		/// <summary>
		/// The expected results show that user and group ids come from one counter. The two added
		/// users get 1 and 2, and the two added groups continue with 3 and 4. A duplicate add or an
		/// unknown id 42 gets an error reply and produces no notification.
		/// </summary>
		[Fact]
		public void LocalUsersAndGroupsAreEditedAndEachChangeIsNotified()
		{
			using (var remote = new Remote(new Service { UsersAndGroupsServer = new UsersAndGroupsServer() }))
			{
				IUsersAndGroupsServer server = remote.Session.GetUsersAndGroupsServer();
				// One recorder per handler interface, so each reply stream can be checked on its
				// own in call order.
				var observer = Recorder.Of<IUsersAndGroupsNotifications>();
				var userReplies = Recorder.Of<IEditUserReplyHandler>();
				var groupReplies = Recorder.Of<IEditGroupReplyHandler>();
				var membershipReplies = Recorder.Of<IEditGroupMembershipReplyHandler>();
				var done = Recorder.Of<IReplyHandler>();
				// Subscribing before any edit lets the observer capture every notification,
				// starting with the first add.
				server.Subscribe(observer);

				var anna = new LocalUser { Name = Userlogin.UserName.Custom, CustomName = "anna", Password = "pw", FullName = "Anna", Description = "day shift", EmailAddress = "anna@example.com", Enabled = true, UseOtp = true, SamId = "ANNA" };
				var admin = new LocalUser { Name = Userlogin.UserName.Administrator, Password = "admin", NetworkEnabled = true };
				server.AddLocalUser(anna, userReplies);
				server.AddLocalUser(admin, userReplies);
				// Adding the same user again is expected to reply UserAlreadyExists. The
				// notification list shows only two LocalUsersAdded, so no notification follows.
				server.AddLocalUser(anna, userReplies);
				// The copy with Id = 1 targets the first added user. The LocalUserChanged
				// notification is expected to carry an object equal to this one.
				var changed = new LocalUser(anna) { Id = 1, FullName = "Anna B." };
				server.UpdateLocalUser(changed, userReplies);
				// Id 42 was never assigned, so the reply is UserNotFound and no LocalUserChanged
				// follows.
				server.UpdateLocalUser(new LocalUser(admin) { Id = 42 }, userReplies);
				var operators = new Group { Name = GroupName.Operators, Description = "all operators", Privileges = new List<Userlogin.Privilege> { Userlogin.Privilege.RunJobs } };
				var custom = new Group { Name = GroupName.Domain, CustomName = "scanners", FullyQualifiedDomainName = "corp.example.com", DistinguishedName = "CN=scanners", Privileges = new List<Userlogin.Privilege> { Userlogin.Privilege.RunJobs, Userlogin.Privilege.ManageUsers } };
				server.AddGroup(operators, groupReplies);
				server.AddGroup(custom, groupReplies);
				// A second add of the same group is expected to reply GroupAlreadyExists.
				server.AddGroup(custom, groupReplies);
				// Id 4 is the scanners group, because group ids continue after the two user ids.
				// The GroupChanged notification carries the new description.
				server.UpdateGroup(new Group(custom) { Id = 4, Description = "scan desks" }, groupReplies);
				server.UpdateGroup(new Group(operators) { Id = 42 }, groupReplies);
				// User 1 joins groups 3 and 4. The first UserGroupMembershipChanged is expected to
				// carry (1, [3, 4]).
				server.SetLocalUserGroupMembership(1, new List<int> { 3, 4 }, membershipReplies);
				server.SetLocalUserGroupMembership(42, new List<int> { 3 }, membershipReplies);
				// Setting group 3's members to users 1 and 2 yields two per-user notifications,
				// one for each member. The one checked is for user 2, carrying (2, [3]).
				server.SetGroupMembers(3, new List<int> { 1, 2 }, membershipReplies);
				server.SetGroupMembers(42, new List<int> { 1 }, membershipReplies);
				// Each remove call answers its IReplyHandler once, which gives the done count of
				// 2.
				server.RemoveGroups(new List<int> { 3, 4 }, done);
				server.RemoveLocalUsers(new List<int> { 1, 2 }, done);
				// After Unsubscribe, the Service user is still added (the sixth Success reply),
				// but the observer's list stops at 11 entries.
				server.Unsubscribe(observer);
				server.AddLocalUser(new LocalUser { Name = Userlogin.UserName.Service }, userReplies);

				// Reply results in call order. Rejected calls reply too, so the user list holds
				// six entries for six calls.
				Assert.Equal(new object[] { EditUserResult.Success, EditUserResult.Success, EditUserResult.UserAlreadyExists, EditUserResult.Success, EditUserResult.UserNotFound, EditUserResult.Success },
					Recorder.Calls(userReplies).Select(call => call.Args[0]));
				Assert.Equal(new object[] { EditGroupResult.Success, EditGroupResult.Success, EditGroupResult.GroupAlreadyExists, EditGroupResult.Success, EditGroupResult.GroupNotFound },
					Recorder.Calls(groupReplies).Select(call => call.Args[0]));
				Assert.Equal(new object[] { EditGroupMembershipResult.Success, EditGroupMembershipResult.UserNotFound, EditGroupMembershipResult.Success, EditGroupMembershipResult.GroupNotFound },
					Recorder.Calls(membershipReplies).Select(call => call.Args[0]));
				Assert.Equal(2, Recorder.Calls(done).Count);

				// The indices below follow the expected name list. Index 7, the membership note
				// for user 1 from SetGroupMembers, is not checked.
				var notes = Recorder.Calls(observer);
				Assert.Equal(new[] { "LocalUsersAdded", "LocalUsersAdded", "LocalUserChanged", "GroupsAdded", "GroupsAdded", "GroupChanged",
					"UserGroupMembershipChanged", "UserGroupMembershipChanged", "UserGroupMembershipChanged", "GroupsRemoved", "LocalUsersRemoved" }, notes.Select(call => call.Name));
				// The added notification carries a list whose user now has the assigned Id. It is
				// compared by value with a copy of the input.
				Assert.Equal(new List<LocalUser> { new LocalUser(anna) { Id = 1 } }, notes[0].Args[0]);
				Assert.Equal(new List<LocalUser> { new LocalUser(admin) { Id = 2 } }, notes[1].Args[0]);
				Assert.Equal(changed, notes[2].Args[0]);
				Assert.Equal(new List<Group> { new Group(operators) { Id = 3 } }, notes[3].Args[0]);
				Assert.Equal(new List<Group> { new Group(custom) { Id = 4 } }, notes[4].Args[0]);
				Assert.Equal(new Group(custom) { Id = 4, Description = "scan desks" }, notes[5].Args[0]);
				Assert.Equal(new object[] { 1, new List<int> { 3, 4 } }, notes[6].Args);
				Assert.Equal(new object[] { 2, new List<int> { 3 } }, notes[8].Args);
				Assert.Equal(new List<int> { 3, 4 }, notes[9].Args[0]);
				Assert.Equal(new List<int> { 1, 2 }, notes[10].Args[0]);
			}
		}

		/// <summary>
		/// A server with the users anna (password "pw") and Administrator ("Secret123") and a
		/// subscribed observer.
		/// </summary>
		static IUsersAndGroupsServer Connect(Remote remote, IUsersAndGroupsNotifications observer)
		{
			// The seed users are added before Subscribe, so their LocalUsersAdded notifications
			// are never recorded. Their replies go to throwaway recorders. Later tests rely on the
			// custom user receiving id 1.
			IUsersAndGroupsServer server = remote.Session.GetUsersAndGroupsServer();
			server.AddLocalUser(User(Anna, "pw"), Recorder.Of<IEditUserReplyHandler>());
			server.AddLocalUser(User(Admin, "Secret123"), Recorder.Of<IEditUserReplyHandler>());
			server.Subscribe(observer);
			return server;
		}

		/// <summary>
		/// Session ids come from two ranges. Logins at the machine start at 100, and authentication
		/// elsewhere starts at 200.
		/// </summary>
		[Fact]
		public void UsersLogInAndOutAtTheMachineAndAreAuthenticatedElsewhere()
		{
			var service = new Service { UsersAndGroupsServer = new UsersAndGroupsServer() };
			using (var remote = new Remote(service))
			{
				var observer = Recorder.Of<IUsersAndGroupsNotifications>();
				IUsersAndGroupsServer server = Connect(remote, observer);
				var privileges = new List<Userlogin.Privilege> { Userlogin.Privilege.RunJobs, Userlogin.Privilege.Maintenance };
				var logins = Recorder.Of<IAuthenticationReplyHandler>();
				// With nobody logged in, job access is refused. After one successful login it is
				// allowed.
				Assert.False(server.IsAnyUserAllowedToAccessJob());
				// The three logins cover a correct password, a wrong password and a user that was
				// never added. Their expected replies are Succeeded, InvalidCredentials and
				// UserDoesNotExist.
				server.LogInUserAtMachine(Anna, "pw", privileges, logins);
				server.LogInUserAtMachine(Admin, "wrong", privileges, logins);
				server.LogInUserAtMachine(new Userlogin.UserLoginId { Name = Userlogin.UserName.Service }, "pw", privileges, logins);
				// Expected info for the first machine login: session 100 and the bare custom name
				// as principal name, with the requested privileges echoed.
				var anna = new Userlogin.LoggedInUser { SessionId = 100, UserPrincipalName = "anna", Privileges = privileges };
				var replies = Recorder.Calls(logins);
				Assert.Equal(new[] { "Succeeded", "Failed", "Failed" }, replies.Select(call => call.Name));
				// The successful login also returns the messages PasswordComplexity and
				// OldPassword for the weak seed password.
				Assert.Equal(new object[] { anna, new List<UserMessage> { UserMessage.PasswordComplexity, UserMessage.OldPassword } }, replies[0].Args);
				Assert.Equal(AuthenticationFailureReason.InvalidCredentials, replies[1].Args[0]);
				Assert.Equal(AuthenticationFailureReason.UserDoesNotExist, replies[2].Args[0]);
				Assert.True(server.IsAnyUserAllowedToAccessJob());

				var external = Recorder.Of<IExternalUserReplyHandler>();
				// The external user is passed in without a SessionId and is expected back with the
				// next machine session id, 101.
				server.LogInExternalUserAtMachine(new Userlogin.LoggedInUser { UserPrincipalName = "bob@corp", Privileges = new List<Userlogin.Privilege> { Userlogin.Privilege.ManageJobs } }, external);
				var bob = new Userlogin.LoggedInUser { SessionId = 101, UserPrincipalName = "bob@corp", Privileges = new List<Userlogin.Privilege> { Userlogin.Privilege.ManageJobs } };
				Assert.Equal(bob, Recorder.Args(external, "Done")[0]);

				// Activity reports are read back from the concrete server held by the Service, so
				// the cast is needed. They are kept in report order.
				server.ReportActivityAtMachine(100);
				server.ReportActivityAtMachine(101);
				Assert.Equal(new[] { 100, 101 }, ((UsersAndGroupsServer)service.UsersAndGroupsServer).Activity);
				var done = Recorder.Of<IReplyHandler>();
				server.LogOutUserAtMachine(100, done);
				server.LogOutUserAtMachine(101, done);
				Assert.Equal(2, Recorder.Calls(done).Count);
				// Each login and logout, local or external, yields one observer call. The logout
				// notifications carry the same LoggedInUser values as the logins.
				Assert.Equal(new[] { "UserAtMachineLoggedIn", "UserAtMachineLoggedIn", "UserAtMachineLoggedOut", "UserAtMachineLoggedOut" }, Recorder.Calls(observer).Select(call => call.Name));
				Assert.Equal(new object[] { anna, bob, anna, bob }, Recorder.Calls(observer).Select(call => call.Args[0]));

				// The nonce is the prefix "nonce:" plus the login name. For Administrator, the
				// expected name is the enum value's name.
				Assert.Equal("nonce:anna", server.CreateNonce(Anna));
				Assert.Equal("nonce:Administrator", server.CreateNonce(Admin));
				// The logged-in custom user may access a job whose owner is its own principal name
				// but not another owner's job. The external user with ManageJobs may access
				// another owner's job.
				Assert.True(server.IsUserAllowedToAccessJob(anna, "anna"));
				Assert.False(server.IsUserAllowedToAccessJob(anna, "carl"));
				Assert.True(server.IsUserAllowedToAccessJob(bob, "carl"));

				var remoteLogins = Recorder.Of<IAuthenticationReplyHandler>();
				// Authentication from host "pc7" yields session 200 and the principal
				// "Administrator@pc7". It adds the DefaultPassword message. The custom user given
				// the Administrator's password fails with InvalidCredentials.
				server.AuthenticateUserNotAtMachine(Admin, "pc7", "Secret123", privileges, remoteLogins);
				server.AuthenticateUserNotAtMachine(Anna, "pc7", "Secret123", privileges, remoteLogins);
				var adminAtPc = new Userlogin.LoggedInUser { SessionId = 200, UserPrincipalName = "Administrator@pc7", Privileges = privileges };
				Assert.Equal(new object[] { adminAtPc, new List<UserMessage> { UserMessage.DefaultPassword } }, Recorder.Args(remoteLogins, "Succeeded"));
				Assert.Equal(AuthenticationFailureReason.InvalidCredentials, Recorder.Args(remoteLogins, "Failed")[0]);

				// The synchronous form packs the same outcome into one result. The expected
				// SessionId is again 200, as in the asynchronous call above.
				Assert.Equal(new AuthenticateUserNotAtMachineResult { Succeeded = true, SessionId = 200, Info = adminAtPc, Messages = new List<UserMessage> { UserMessage.DefaultPassword } },
					server.AuthenticateUserNotAtMachineSync(Admin, "pc7", "Secret123", privileges));
				// A failed synchronous result is expected to carry only Succeeded = false and the
				// reason, with no session, info or messages.
				Assert.Equal(new AuthenticateUserNotAtMachineResult { Succeeded = false, FailReason = AuthenticationFailureReason.InvalidCredentials },
					server.AuthenticateUserNotAtMachineSync(Anna, "pc7", "nope", privileges));
			}
		}

		[Fact]
		public void PasswordsAreChangedResetAndChecked()
		{
			using (var remote = new Remote(new Service { UsersAndGroupsServer = new UsersAndGroupsServer() }))
			{
				IUsersAndGroupsServer server = Connect(remote, Recorder.Of<IUsersAndGroupsNotifications>());
				var changes = Recorder.Of<IChangePasswordReplyHandler>();
				// With the right old password the change succeeds and returns an empty message
				// list.
				server.ChangePassword(Anna, "pw", "longer-password-1", changes);
				// The Administrator's password is "Secret123", so "pw" fails with
				// InvalidOriginalPassword.
				server.ChangePassword(Admin, "pw", "x", changes);
				server.ChangePassword(new Userlogin.UserLoginId { Name = Userlogin.UserName.Service }, "pw", "x", changes);
				// The reset token is the prefix "reset:" plus the login name. It is valid only for
				// the user it was issued to.
				string token = server.GetPasswordResetToken(Admin);
				Assert.Equal("reset:Administrator", token);
				Assert.Equal("reset:anna", server.GetPasswordResetToken(Anna));
				Assert.True(server.IsPasswordResetTokenValid(Admin, token));
				Assert.False(server.IsPasswordResetTokenValid(Anna, token));
				// A reset needs no old password. It succeeds with a PasswordComplexity message for
				// the weak value, and the login below with "short" proves it took effect.
				server.ResetPassword(Admin, "short", changes);
				// KeyOperator was never added, so the reset replies UserNotFound.
				server.ResetPassword(new Userlogin.UserLoginId { Name = Userlogin.UserName.KeyOperator }, "short", changes);
				var replies = Recorder.Calls(changes);
				Assert.Equal(new[] { "Succeeded", "Failed", "Failed", "Succeeded", "Failed" }, replies.Select(call => call.Name));
				Assert.Equal(new object[] { new List<UserMessage>(), ChangePasswordFailureReason.InvalidOriginalPassword, ChangePasswordFailureReason.UserNotFound,
					new List<UserMessage> { UserMessage.PasswordComplexity }, ChangePasswordFailureReason.UserNotFound }, replies.Select(call => call.Args[0]));

				var logins = Recorder.Of<IAuthenticationReplyHandler>();
				server.LogInUserAtMachine(Admin, "short", new List<Userlogin.Privilege>(), logins);
				Assert.Equal("Succeeded", Assert.Single(Recorder.Calls(logins)).Name);

				// Under the untouched default rules, "abc" fails twice, listed as TooShort then
				// InsufficientNumerics. The nine-character "abcdefgh1" with one digit passes.
				Assert.Equal(new[] { PasswordComplexityError.TooShort, PasswordComplexityError.InsufficientNumerics }, server.CheckPasswordComplexity("abc"));
				Assert.Empty(server.CheckPasswordComplexity("abcdefgh1"));
				// The principal name is the lower-cased login name plus a fixed domain, so
				// Administrator becomes lower case.
				Assert.Equal("anna@printer.local", server.GetUserPrincipalName(User(Anna, "")));
				Assert.Equal("administrator@printer.local", server.GetUserPrincipalName(User(Admin, "")));
				// Ordinary names pass. A reserved account name and a name containing a space are
				// rejected with distinct results.
				Assert.Equal(ValidateNetworkUsernameResult.Ok, server.ValidateNetworkUsername("scanner1"));
				Assert.Equal(ValidateNetworkUsernameResult.FailedReservedAccount, server.ValidateNetworkUsername("root"));
				Assert.Equal(ValidateNetworkUsernameResult.FailedInvalidCharacters, server.ValidateNetworkUsername("a b"));
			}
		}

		/// <summary>
		/// Each setter is expected to send exactly one notification carrying its new value.
		/// Changing a value back to false or 0 still notifies.
		/// </summary>
		[Fact]
		public void EachSecuritySettingIsNotifiedWithItsValue()
		{
			using (var remote = new Remote(new Service { UsersAndGroupsServer = new UsersAndGroupsServer() }))
			{
				var observer = Recorder.Of<IUsersAndGroupsNotifications>();
				IUsersAndGroupsServer server = Connect(remote, observer);
				server.SetAuthenticationMode(AuthenticationMode.LimitedAccess);
				server.SetUserSessionTimerExpirationEnabled(true);
				server.SetUserSessionTimeout(300);
				server.SetDisableUserAfterTooManyFailedPasswordAttempts(true);
				server.SetMaxNofFailedPasswordAttempts(5);
				server.SetRequireFullyQualifiedJobOwner(true);
				server.SetCheckPasswordComplexityEnabled(true);
				server.SetPasswordMinLength(12);
				server.SetPasswordRequireMixed(true);
				server.SetPasswordMinDigits(2);
				server.SetPasswordMinSpecial(1);
				server.SetPasswordWarnAgeDays(14);
				server.SetGroupForSmartCardUsersFromUnknownDomain(true, 7);
				server.SetEnableSmartCardPinCode(true);
				server.SetEnableNfcCardPinCode(true);
				server.SetAuthenticationMode(AuthenticationMode.ForcedLogin);
				server.SetUserSessionTimerExpirationEnabled(false);
				server.SetGroupForSmartCardUsersFromUnknownDomain(false, 0);
				server.SetEnableNfcCardPinCode(false);
				server.Unsubscribe(observer);
				// This change comes after Unsubscribe, so it has no entry in the expected list.
				server.SetPasswordMinLength(4);

				// Name and argument pairs in call order. There are 19 entries for the 19 setter
				// calls made while subscribed.
				Assert.Equal(new (string, object[])[]
				{
					("AuthenticationModeChanged", new object[] { AuthenticationMode.LimitedAccess }),
					("UserSessionTimerExpirationChanged", new object[] { true }),
					("UserSessionTimeoutChanged", new object[] { 300 }),
					("DisableUserAfterTooManyFailedPasswordAttemptsChanged", new object[] { true }),
					("MaxNofFailedPasswordAttemptsChanged", new object[] { 5 }),
					("RequireFullyQualifiedJobOwnerChanged", new object[] { true }),
					("CheckPasswordComplexityChanged", new object[] { true }),
					("PasswordMinLengthChanged", new object[] { 12 }),
					("PasswordRequireMixedChanged", new object[] { true }),
					("PasswordMinDigitsChanged", new object[] { 2 }),
					("PasswordMinSpecialChanged", new object[] { 1 }),
					("PasswordWarnAgeDaysChanged", new object[] { 14 }),
					("GroupForSmartCardUsersFromUnknownDomainChanged", new object[] { true, 7 }),
					("EnableSmartCardPinCodeChanged", new object[] { true }),
					("EnableNfcCardPinCodeChanged", new object[] { true }),
					("AuthenticationModeChanged", new object[] { AuthenticationMode.ForcedLogin }),
					("UserSessionTimerExpirationChanged", new object[] { false }),
					("GroupForSmartCardUsersFromUnknownDomainChanged", new object[] { false, 0 }),
					("EnableNfcCardPinCodeChanged", new object[] { false }),
				}, Recorder.Calls(observer));
			}
		}

		[Fact]
		public void CardsAreTestedAndCardStatusIsNotified()
		{
			using (var remote = new Remote(new Service { UsersAndGroupsServer = new UsersAndGroupsServer() }))
			{
				var observer = Recorder.Of<IUsersAndGroupsNotifications>();
				IUsersAndGroupsServer server = Connect(remote, observer);
				var smartCards = Recorder.Of<ITestSmartCardReplyHandler>();
				// The first card is a domain user with a valid PIN. The result carries the Domain
				// privilege source, the display name and two groups. The second call's arguments
				// name local group 9, and its PIN fails with InvalidCredentials.
				server.TestSmartCard("anna@printer.local", "AB12", "Anna B.", true, false, 0, "1234", smartCards);
				server.TestSmartCard("x@elsewhere", "CD34", "X", true, true, 9, "0000", smartCards);
				Assert.Equal(new object[]
				{
					new TestSmartCardResult { PinValid = true, PrivilegeSource = PrivilegeSource.Domain, RetrievedDisplayName = "Anna B.", DomainAuthenticationResult = DomainOperationResult.Success, DomainName = "printer.local", RetrievedNofGroupsUserIsMemberOf = 2, FirstGroupUserIsMemberOf = "Operators" },
					new TestSmartCardResult { PinValid = false, PinFailReason = AuthenticationFailureReason.InvalidCredentials, PrivilegeSource = PrivilegeSource.LocalGroup, LocalGroupId = 9 }
				}, Recorder.Calls(smartCards).Select(call => call.Args[0]));

				// Each TestSmartCard call produces one CardStatusChanged notification.
				var statuses = Recorder.Calls(observer);
				Assert.Equal(new[] { "CardStatusChanged", "CardStatusChanged" }, statuses.Select(call => call.Name));
				// The first status is Read, with the reader text built from the certificate hash.
				// It lists two card users: one with begin and expiry dates, and a guest with
				// neither.
				Assert.Equal(new object[] { CardStatus.Read, "reader AB12", new List<CardUser>
				{
					new CardUser { UserPrincipalName = "anna@printer.local", FullName = "Anna B.", CertificateHash = "AB12",
						BeginDate = new Ixvera.IFace.Datetime.DateTime(new System.DateTime(2026, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)),
						ExpirationDate = new Ixvera.IFace.Datetime.DateTime(new System.DateTime(2028, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)) },
					new CardUser { UserPrincipalName = "guest", FullName = "Guest" }
				} }, statuses[0].Args);
				// The second status's first card user has no expiration date.
				Assert.False(((List<CardUser>)statuses[1].Args[2])[0].HasExpirationDate);

				var nfcCards = Recorder.Of<ITestNfcCardReplyHandler>();
				// One NFC test returns a list of per-domain results: a success whose principal and
				// display names are built from the card id, and a domain with no matching objects.
				server.TestNfcCard("04:A2:19", nfcCards);
				Assert.Equal(new List<TestNfcCardResult>
				{
					new TestNfcCardResult { DomainName = "printer.local", DomainAuthenticationResult = DomainOperationResult.Success, RetrievedUserPrincipalName = "card-04:A2:19@printer.local",
						RetrievedDisplayName = "Card 04:A2:19", RetrievedNofGroupsUserIsMemberOf = 3, FirstGroupUserIsMemberOf = "Operators" },
					new TestNfcCardResult { DomainName = "other.local", DomainAuthenticationResult = DomainOperationResult.NoMatchingObjectsFound }
				}, Recorder.Args(nfcCards, "Done")[0]);

				var pinCodes = Recorder.Of<ITestNfcCardPinCodeReplyHandler>();
				// The correct PIN for the custom user gives Success, and the other PIN gives
				// InvalidCredentials.
				server.TestNfcCardPinCode(Anna, "1234", pinCodes);
				server.TestNfcCardPinCode(Admin, "9999", pinCodes);
				Assert.Equal(new object[] { DomainOperationResult.Success, DomainOperationResult.InvalidCredentials }, Recorder.Calls(pinCodes).Select(call => call.Args[0]));
			}
		}

		[Fact]
		public void AbsentOptionalFieldsArriveAbsentAndPresentOnesPresent()
		{
			var bare = new TestSmartCardResult { PinValid = false };
			// The Service holds a recorder that logs every incoming call. It answers TestSmartCard
			// by calling Done with the bare result on the handler at argument 7, and returns null
			// for everything else.
			var service = new Service
			{
				UsersAndGroupsServer = Recorder.Of<IUsersAndGroupsServer>((name, args) =>
				{
					if (name == "TestSmartCard")
						((ITestSmartCardReplyHandler)args[7]).Done(bare);
					return null;
				})
			};
			using (var remote = new Remote(service))
			{
				IUsersAndGroupsServer server = remote.Session.GetUsersAndGroupsServer();
				// Every optional field is set, even to 0 or an empty string. This object must
				// arrive equal, so a field set to its default stays distinct from an unset one.
				var full = new LocalUser { Id = 0, Name = Userlogin.UserName.Custom, CustomName = "", Password = "pw", SamId = "" };
				server.AddLocalUser(new LocalUser { Name = Userlogin.UserName.Operator }, Recorder.Of<IEditUserReplyHandler>());
				server.UpdateLocalUser(full, Recorder.Of<IEditUserReplyHandler>());
				// Recorder.Args reads the arguments as the service side received them, after
				// crossing the Remote.
				var received = (LocalUser)Recorder.Args(service.UsersAndGroupsServer, "AddLocalUser")[0];
				// Fields left unset on the added user are still unset on arrival.
				Assert.False(received.HasId || received.HasCustomName || received.HasSamId);
				Assert.Equal(full, Recorder.Args(service.UsersAndGroupsServer, "UpdateLocalUser")[0]);

				var fullGroup = new Group { Id = 0, Name = GroupName.Custom, CustomName = "", FullyQualifiedDomainName = "", DistinguishedName = "" };
				server.AddGroup(new Group { Name = GroupName.Service }, Recorder.Of<IEditGroupReplyHandler>());
				server.UpdateGroup(fullGroup, Recorder.Of<IEditGroupReplyHandler>());
				var group = (Group)Recorder.Args(service.UsersAndGroupsServer, "AddGroup")[0];
				Assert.False(group.HasId || group.HasCustomName || group.HasFullyQualifiedDomainName || group.HasDistinguishedName);
				// The privilege list that was never assigned arrives empty rather than missing.
				Assert.Empty(group.Privileges);
				Assert.Equal(fullGroup, Recorder.Args(service.UsersAndGroupsServer, "UpdateGroup")[0]);

				var smartCards = Recorder.Of<ITestSmartCardReplyHandler>();
				server.TestSmartCard("u", "h", "s", false, false, 0, "", smartCards);
				var result = (TestSmartCardResult)Recorder.Args(smartCards, "Done")[0];
				// The reply crosses back unchanged, and its unset optional fields stay unset.
				Assert.Equal(bare, result);
				Assert.False(result.HasPrivilegeSource || result.HasPinFailReason || result.HasLocalGroupId || result.HasDomainName);
			}
		}

		/// <summary>
		/// Collects every trace write. Each access locks the list, so writes from any thread do not
		/// overlap the check.
		/// </summary>
		class TraceLines : System.Diagnostics.TraceListener
		{
			public readonly List<string> Lines = new List<string>();
			public override void Write(string message) { lock (Lines) Lines.Add(message); }
			public override void WriteLine(string message) { lock (Lines) Lines.Add(message); }
			/// <summary>
			/// A function counts as traced only if a line starts with "Ipc2: call ", the enum's
			/// integer value, and " on".
			/// </summary>
			public bool Traced(FunctionID function) { lock (Lines) return Lines.Any(line => line.StartsWith("Ipc2: call " + (int)function + " on")); }
		}

		[Fact]
		public void CallsCarryingPasswordsOrUsersAreKeptOutOfTheTrace()
		{
			var trace = new TraceLines();
			// The listener is global, so it is removed in the finally block to keep it from
			// outliving this test. The checks run once the using block has closed the Remote.
			System.Diagnostics.Trace.Listeners.Add(trace);
			try
			{
				using (var remote = new Remote(new Service { UsersAndGroupsServer = new UsersAndGroupsServer() }))
				{
					IUsersAndGroupsServer server = Connect(remote, Recorder.Of<IUsersAndGroupsNotifications>());
					server.UpdateLocalUser(new LocalUser(User(Anna, "new")) { Id = 1 }, Recorder.Of<IEditUserReplyHandler>());
					server.LogInUserAtMachine(Anna, "pw", new List<Userlogin.Privilege>(), Recorder.Of<IAuthenticationReplyHandler>());
					server.ChangePassword(Anna, "pw", "newer", Recorder.Of<IChangePasswordReplyHandler>());
					server.CreateNonce(Anna);
					server.IsPasswordResetTokenValid(Anna, server.GetPasswordResetToken(Anna));
				}
			}
			finally
			{
				System.Diagnostics.Trace.Listeners.Remove(trace);
			}
			// Subscribe, nonce creation and the logged-in notification are expected in the trace.
			// The calls carrying passwords or user records below are expected to be absent.
			Assert.True(trace.Traced(FunctionID.USERSANDGROUPSSERVER_SUBSCRIBE));
			Assert.True(trace.Traced(FunctionID.USERSANDGROUPSSERVER_CREATE_NONCE));
			Assert.True(trace.Traced(FunctionID.USERSANDGROUPSNOTIFICATIONS_USER_AT_MACHINE_LOGGED_IN));
			Assert.False(trace.Traced(FunctionID.USERSANDGROUPSSERVER_ADD_LOCAL_USER));
			Assert.False(trace.Traced(FunctionID.USERSANDGROUPSSERVER_UPDATE_LOCAL_USER));
			Assert.False(trace.Traced(FunctionID.USERSANDGROUPSSERVER_LOG_IN_USER_AT_MACHINE));
			Assert.False(trace.Traced(FunctionID.USERSANDGROUPSSERVER_CHANGE_PASSWORD));
			Assert.False(trace.Traced(FunctionID.USERSANDGROUPSSERVER_IS_PASSWORD_RESET_TOKEN_VALID));
			Assert.False(trace.Traced(FunctionID.USERSANDGROUPSNOTIFICATIONS_LOCAL_USER_CHANGED));
		}
	}
}
