/*
 * Receives user-and-group notification calls addressed to a stub and runs them on the wrapped
 * IUsersAndGroupsNotifications instance. Receive reads the module byte and function id. Each case
 * then decodes that call's arguments in order, frees the request buffer, calls the matching
 * instance method and returns an empty reply. A REMOVE_REF call instead lowers the stub's
 * reference count through the connection. LogCall decides which incoming calls get logged and
 * leaves out the two local-user updates.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
	internal class UsersAndGroupsNotificationsStub : IStub {
		private readonly byte mModuleId;
		private readonly ConnectionHandler mConnection;
		private readonly IInterfaceBrokers mBrokers;
		/// <summary>
		/// Starts at 1, and IncreaseReferenceCount and DecreaseReferenceCount adjust it. The assert
		/// in DecreaseReferenceCount requires it to stay at or above 0.
		/// </summary>
		private int mReferenceCount = 1;

		internal UsersAndGroupsNotificationsStub(object key, int id, ConnectionHandler ch,
		IInterfaceBrokers brokers, IUsersAndGroupsNotifications instance) {
			mModuleId = ch.GetModuleId("aai");
			Key = key;
			Id = id;
			mConnection = ch;
			mBrokers = brokers;
			Instance = instance;
		}

		internal IUsersAndGroupsNotifications Instance { get; private set; }
		public int Id { get; private set; }
		public object Key { get; private set; }

		/// <summary>
		/// Returns false only for LOCAL_USERS_ADDED and LOCAL_USER_CHANGED. Every other id is
		/// logged, including ones Receive has no case for.
		/// </summary>
		public bool LogCall(int methodId)
		{
			bool logCall = true;
			switch ((FunctionID)methodId) {
				case FunctionID.USERSANDGROUPSNOTIFICATIONS_LOCAL_USERS_ADDED:
					logCall = false;
					break;
				case FunctionID.USERSANDGROUPSNOTIFICATIONS_LOCAL_USER_CHANGED:
					logCall = false;
					break;
				default:
					logCall = true;
					break;
			}
			return logCall;
		}

		public ByteStream Receive(ByteStream data, ConnectionHandler ch) {
			ByteStream retVal = null;
			// Reading the module byte advances the reader to the function id, which alone selects
			// the case.
			System.Byte localModuleId = ByteMarshaller.Decode(data.Reader, ch);
			System.Int32 localFunctionId = IntMarshaller.Decode(data.Reader, ch);
			FunctionID id = (FunctionID)localFunctionId;
			switch (id) {
				case FunctionID.USERSANDGROUPSNOTIFICATIONS__REMOVE_REF: {
					// The amount is the releasing proxy's accumulated reference count. The empty
					// reply is allocated before the request buffer is freed.
					System.Int32 amount = IntMarshaller.Decode(data.Reader, ch);
					DecreaseReferenceCountLocked(amount);
					retVal = ch.Allocate(0);
					ch.Free(data);
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_LOCAL_USERS_ADDED: {
					// Marshallers for lists and records take mBrokers. The int, bool, string,
					// CardStatus and AuthenticationMode ones read from the reader alone.
					List<LocalUser> users = LocalUserListMarshaller.Decode(data.Reader, ch, mBrokers);
					// Freed after every argument is decoded and before the call, so the instance
					// method never touches the request buffer.
					ch.Free(data);
					Instance.LocalUsersAdded(users);
					{
						int sizenr = 0;
						// Notifications return nothing, so each reply is a zero-size buffer.
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_LOCAL_USER_CHANGED: {
					// The changed user arrives as one LocalUser record, not a list.
					LocalUser user = LocalUserMarshaller.Decode(data.Reader, ch, mBrokers);
					ch.Free(data);
					Instance.LocalUserChanged(user);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_LOCAL_USERS_REMOVED: {
					// Removal sends only ids, not full LocalUser records.
					List<int> userIds = IdListMarshaller.Decode(data.Reader, ch, mBrokers);
					ch.Free(data);
					Instance.LocalUsersRemoved(userIds);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_CARD_STATUS_CHANGED: {
					// Arguments are read in a fixed order: status, reader id, then the user list.
					// The sender must write them in that order.
					CardStatus status = CardStatusMarshaller.Decode(data.Reader, ch);
					System.String readerId = StringMarshaller.Decode(data.Reader, ch);
					List<CardUser> users = CardUserListMarshaller.Decode(data.Reader, ch, mBrokers);
					ch.Free(data);
					Instance.CardStatusChanged(status, readerId, users);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_USER_GROUP_MEMBERSHIP_CHANGED: {
					// The user id comes first, followed by a list of group ids.
					System.Int32 userId = IntMarshaller.Decode(data.Reader, ch);
					List<int> groupIds = IdListMarshaller.Decode(data.Reader, ch, mBrokers);
					ch.Free(data);
					Instance.UserGroupMembershipChanged(userId, groupIds);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_GROUPS_ADDED: {
					List<Group> groups = GroupListMarshaller.Decode(data.Reader, ch, mBrokers);
					ch.Free(data);
					Instance.GroupsAdded(groups);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_GROUP_CHANGED: {
					// A single changed group is sent as one Group record, unlike the add and
					// remove cases, which carry lists.
					Group group = GroupMarshaller.Decode(data.Reader, ch, mBrokers);
					ch.Free(data);
					Instance.GroupChanged(group);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_GROUPS_REMOVED: {
					List<int> groupIds = IdListMarshaller.Decode(data.Reader, ch, mBrokers);
					ch.Free(data);
					Instance.GroupsRemoved(groupIds);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_USER_AT_MACHINE_LOGGED_IN: {
					// The logged-in user type belongs to the Userlogin interface and is decoded
					// with its marshaller and the same brokers.
					Ixvera.IFace.Userlogin.LoggedInUser user = Ixvera.IFace.Userlogin.LoggedInUserMarshaller.Decode(data.Reader, ch, mBrokers);
					ch.Free(data);
					Instance.UserAtMachineLoggedIn(user);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_USER_AT_MACHINE_LOGGED_OUT: {
					// Logout carries the same LoggedInUser record as login.
					Ixvera.IFace.Userlogin.LoggedInUser loggedInUser = Ixvera.IFace.Userlogin.LoggedInUserMarshaller.Decode(data.Reader, ch, mBrokers);
					ch.Free(data);
					Instance.UserAtMachineLoggedOut(loggedInUser);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_AUTHENTICATION_MODE_CHANGED: {
					AuthenticationMode authenticationMode = AuthenticationModeMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					Instance.AuthenticationModeChanged(authenticationMode);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_USER_SESSION_TIMER_EXPIRATION_CHANGED: {
					// Each settings case from here on carries a single bool or int, except the
					// smart-card group case, which carries two values.
					System.Boolean enabled = BoolMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					Instance.UserSessionTimerExpirationChanged(enabled);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_USER_SESSION_TIMEOUT_CHANGED: {
					// The timeout is passed on as the raw int, with no unit conversion or range
					// check here.
					System.Int32 timeout = IntMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					Instance.UserSessionTimeoutChanged(timeout);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_DISABLE_USER_AFTER_TOO_MANY_FAILED_PASSWORD_ATTEMPTS_CHANGED: {
					System.Boolean enabled = BoolMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					Instance.DisableUserAfterTooManyFailedPasswordAttemptsChanged(enabled);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_MAX_NOF_FAILED_PASSWORD_ATTEMPTS_CHANGED: {
					System.Int32 nrOfAttempts = IntMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					Instance.MaxNofFailedPasswordAttemptsChanged(nrOfAttempts);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_REQUIRE_FULLY_QUALIFIED_JOB_OWNER_CHANGED: {
					System.Boolean required = BoolMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					Instance.RequireFullyQualifiedJobOwnerChanged(required);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_CHECK_PASSWORD_COMPLEXITY_CHANGED: {
					System.Boolean enabled = BoolMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					Instance.CheckPasswordComplexityChanged(enabled);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_PASSWORD_MIN_LENGTH_CHANGED: {
					// Lengths and counts like this one are forwarded without range checks, so 0 or
					// negative values reach the instance as sent.
					System.Int32 minLength = IntMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					Instance.PasswordMinLengthChanged(minLength);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_PASSWORD_REQUIRE_MIXED_CHANGED: {
					System.Boolean mixed = BoolMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					Instance.PasswordRequireMixedChanged(mixed);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_PASSWORD_MIN_DIGITS_CHANGED: {
					System.Int32 minNrOfDigits = IntMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					Instance.PasswordMinDigitsChanged(minNrOfDigits);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_PASSWORD_MIN_SPECIAL_CHANGED: {
					System.Int32 minNrOfSpecials = IntMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					Instance.PasswordMinSpecialChanged(minNrOfSpecials);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_PASSWORD_WARN_AGE_DAYS_CHANGED: {
					System.Int32 warningDays = IntMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					Instance.PasswordWarnAgeDaysChanged(warningDays);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_GROUP_FOR_SMART_CARD_USERS_FROM_UNKNOWN_DOMAIN_CHANGED: {
					// Two values in fixed order, the flag and then the group id. The group id is
					// decoded even when the flag is false.
					System.Boolean enabled = BoolMarshaller.Decode(data.Reader, ch);
					System.Int32 groupId = IntMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					Instance.GroupForSmartCardUsersFromUnknownDomainChanged(enabled, groupId);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_ENABLE_SMART_CARD_PIN_CODE_CHANGED: {
					System.Boolean enabled = BoolMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					Instance.EnableSmartCardPinCodeChanged(enabled);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				case FunctionID.USERSANDGROUPSNOTIFICATIONS_ENABLE_NFC_CARD_PIN_CODE_CHANGED: {
					// NFC and smart-card PIN settings arrive as separate calls with their own
					// function ids.
					System.Boolean enabled = BoolMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					Instance.EnableNfcCardPinCodeChanged(enabled);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				default:
					// Any id without a case ends in Fatal. If Fatal returns, retVal stays null.
					Ixvera.Proglibs.Dus.Dus.Fatal("Unsupported method: " + localFunctionId, "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\UsersAndGroupsNotificationsStub.cs", 480, "Receive");
					break;
			}
			return retVal;
		}

		public void IncreaseReferenceCount() {
			mReferenceCount++;
		}
		public int DecreaseReferenceCount(int amount)	{
			// For example, a count of 2 with amount 2 leaves 0, and the assert fires when the
			// result goes below 0.
			mReferenceCount -= amount;
			Ixvera.Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\UsersAndGroupsNotificationsStub.cs", 498, "DecreaseReferenceCount");
			return mReferenceCount;
		}
		private void DecreaseReferenceCountLocked(int amount) {
			// Routed through the connection with the interface type instead of changing the count
			// here.
			mConnection.DecreaseStubReferenceCount(this, amount, typeof(IUsersAndGroupsNotifications));
		}
	}
}
