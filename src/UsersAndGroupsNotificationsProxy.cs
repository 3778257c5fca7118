using System;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  
  ///
  /// Proxy for the UsersAndGroupsNotifications interface.
  ///
  /// This is generated code. Do not edit.
  ///
  internal class UsersAndGroupsNotificationsProxy: IUsersAndGroupsNotifications, IProxy {
    private bool mDisposed = false;
    private ConnectionHandler mConnectionHandler;
    private readonly IInterfaceBrokers mBrokers; 
    private byte mModuleId;
    public int StubId { get; }
    internal UsersAndGroupsNotificationsProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers) {
      StubId = stubId;
      mConnectionHandler = connectionHandler;
      mBrokers = brokers;
      mModuleId = mConnectionHandler.GetModuleId("aai");
    }
    ~UsersAndGroupsNotificationsProxy() {
      try {
        if (!mDisposed) {
          ReleaseReferences();
        }
      } catch (Exception) {
        // Not much to do
      }
    }
    public void ReleaseReferences() {
      mDisposed = true;
      if (mConnectionHandler.IsConnected) {
        ByteStream s = mConnectionHandler.Allocate(13);
        IntMarshaller.Encode(s.Writer, StubId, mConnectionHandler);
        ByteMarshaller.Encode(s.Writer, mModuleId, mConnectionHandler);
        IntMarshaller.Encode(s.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS__REMOVE_REF, mConnectionHandler);
        IntMarshaller.Encode(s.Writer, mReferenceCount, mConnectionHandler);
        ByteStream r = mConnectionHandler.Send(s, true);
        mConnectionHandler.Free(r);
      }
      mConnectionHandler.RemoveProxy(StubId);
    }
    private int mReferenceCount = 1;
    public void IncreaseReferenceCount() {
      lock (this) {
        mReferenceCount++;
      }
    }
    public void LocalUsersAdded(List<LocalUser> addedUsers) {
      int size = 9;
      size +=  LocalUserListMarshaller.SizeOf(addedUsers);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_LOCAL_USERS_ADDED, mConnectionHandler);
      LocalUserListMarshaller.Encode(msg.Writer, addedUsers, mConnectionHandler, mBrokers);
      ByteStream answer = mConnectionHandler.Send(msg, false);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void LocalUserChanged(LocalUser newUserWithSameId) {
      int size = 9;
      size +=  LocalUserMarshaller.SizeOf(newUserWithSameId);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_LOCAL_USER_CHANGED, mConnectionHandler);
      LocalUserMarshaller.Encode(msg.Writer, newUserWithSameId, mConnectionHandler, mBrokers);
      ByteStream answer = mConnectionHandler.Send(msg, false);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void LocalUsersRemoved(List<int> userIds) {
      int size = 9;
      size +=  IdListMarshaller.SizeOf(userIds);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_LOCAL_USERS_REMOVED, mConnectionHandler);
      IdListMarshaller.Encode(msg.Writer, userIds, mConnectionHandler, mBrokers);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void CardStatusChanged(CardStatus status, string readerId, List<CardUser> currentUsersOnCards) {
      int size = 9;
      size +=  CardStatusMarshaller.SizeOf(status);
      size +=  StringMarshaller.SizeOf(readerId);
      size +=  CardUserListMarshaller.SizeOf(currentUsersOnCards);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_CARD_STATUS_CHANGED, mConnectionHandler);
      CardStatusMarshaller.Encode(msg.Writer, status, mConnectionHandler);
      StringMarshaller.Encode(msg.Writer, readerId, mConnectionHandler);
      CardUserListMarshaller.Encode(msg.Writer, currentUsersOnCards, mConnectionHandler, mBrokers);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void UserGroupMembershipChanged(int userId, List<int> memberOfGroups) {
      int size = 9;
      size +=  IntMarshaller.SizeOf(userId);
      size +=  IdListMarshaller.SizeOf(memberOfGroups);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_USER_GROUP_MEMBERSHIP_CHANGED, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, userId, mConnectionHandler);
      IdListMarshaller.Encode(msg.Writer, memberOfGroups, mConnectionHandler, mBrokers);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void GroupsAdded(List<Group> addedGroups) {
      int size = 9;
      size +=  GroupListMarshaller.SizeOf(addedGroups);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_GROUPS_ADDED, mConnectionHandler);
      GroupListMarshaller.Encode(msg.Writer, addedGroups, mConnectionHandler, mBrokers);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void GroupChanged(Group newGroupWithSameId) {
      int size = 9;
      size +=  GroupMarshaller.SizeOf(newGroupWithSameId);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_GROUP_CHANGED, mConnectionHandler);
      GroupMarshaller.Encode(msg.Writer, newGroupWithSameId, mConnectionHandler, mBrokers);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void GroupsRemoved(List<int> groupIds) {
      int size = 9;
      size +=  IdListMarshaller.SizeOf(groupIds);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_GROUPS_REMOVED, mConnectionHandler);
      IdListMarshaller.Encode(msg.Writer, groupIds, mConnectionHandler, mBrokers);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void UserAtMachineLoggedIn(Ixvera.IFace.Userlogin.LoggedInUser user) {
      int size = 9;
      size +=  Ixvera.IFace.Userlogin.LoggedInUserMarshaller.SizeOf(user);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_USER_AT_MACHINE_LOGGED_IN, mConnectionHandler);
      Ixvera.IFace.Userlogin.LoggedInUserMarshaller.Encode(msg.Writer, user, mConnectionHandler, mBrokers);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void UserAtMachineLoggedOut(Ixvera.IFace.Userlogin.LoggedInUser user) {
      int size = 9;
      size +=  Ixvera.IFace.Userlogin.LoggedInUserMarshaller.SizeOf(user);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_USER_AT_MACHINE_LOGGED_OUT, mConnectionHandler);
      Ixvera.IFace.Userlogin.LoggedInUserMarshaller.Encode(msg.Writer, user, mConnectionHandler, mBrokers);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void AuthenticationModeChanged(AuthenticationMode mode) {
      int size = 9;
      size +=  AuthenticationModeMarshaller.SizeOf(mode);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_AUTHENTICATION_MODE_CHANGED, mConnectionHandler);
      AuthenticationModeMarshaller.Encode(msg.Writer, mode, mConnectionHandler);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void UserSessionTimerExpirationChanged(bool enabled) {
      int size = 9;
      size +=  BoolMarshaller.SizeOf(enabled);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_USER_SESSION_TIMER_EXPIRATION_CHANGED, mConnectionHandler);
      BoolMarshaller.Encode(msg.Writer, enabled, mConnectionHandler);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void UserSessionTimeoutChanged(int timeout) {
      int size = 9;
      size +=  IntMarshaller.SizeOf(timeout);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_USER_SESSION_TIMEOUT_CHANGED, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, timeout, mConnectionHandler);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void DisableUserAfterTooManyFailedPasswordAttemptsChanged(bool enabled) {
      int size = 9;
      size +=  BoolMarshaller.SizeOf(enabled);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_DISABLE_USER_AFTER_TOO_MANY_FAILED_PASSWORD_ATTEMPTS_CHANGED, mConnectionHandler);
      BoolMarshaller.Encode(msg.Writer, enabled, mConnectionHandler);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void MaxNofFailedPasswordAttemptsChanged(int max) {
      int size = 9;
      size +=  IntMarshaller.SizeOf(max);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_MAX_NOF_FAILED_PASSWORD_ATTEMPTS_CHANGED, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, max, mConnectionHandler);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void RequireFullyQualifiedJobOwnerChanged(bool requireFullyQualifiedJobOwner) {
      int size = 9;
      size +=  BoolMarshaller.SizeOf(requireFullyQualifiedJobOwner);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_REQUIRE_FULLY_QUALIFIED_JOB_OWNER_CHANGED, mConnectionHandler);
      BoolMarshaller.Encode(msg.Writer, requireFullyQualifiedJobOwner, mConnectionHandler);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void CheckPasswordComplexityChanged(bool enabled) {
      int size = 9;
      size +=  BoolMarshaller.SizeOf(enabled);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_CHECK_PASSWORD_COMPLEXITY_CHANGED, mConnectionHandler);
      BoolMarshaller.Encode(msg.Writer, enabled, mConnectionHandler);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void PasswordMinLengthChanged(int minLength) {
      int size = 9;
      size +=  IntMarshaller.SizeOf(minLength);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_PASSWORD_MIN_LENGTH_CHANGED, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, minLength, mConnectionHandler);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void PasswordRequireMixedChanged(bool required) {
      int size = 9;
      size +=  BoolMarshaller.SizeOf(required);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_PASSWORD_REQUIRE_MIXED_CHANGED, mConnectionHandler);
      BoolMarshaller.Encode(msg.Writer, required, mConnectionHandler);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void PasswordMinDigitsChanged(int minDigits) {
      int size = 9;
      size +=  IntMarshaller.SizeOf(minDigits);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_PASSWORD_MIN_DIGITS_CHANGED, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, minDigits, mConnectionHandler);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void PasswordMinSpecialChanged(int minSpecial) {
      int size = 9;
      size +=  IntMarshaller.SizeOf(minSpecial);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_PASSWORD_MIN_SPECIAL_CHANGED, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, minSpecial, mConnectionHandler);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void PasswordWarnAgeDaysChanged(int warnAgeDays) {
      int size = 9;
      size +=  IntMarshaller.SizeOf(warnAgeDays);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_PASSWORD_WARN_AGE_DAYS_CHANGED, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, warnAgeDays, mConnectionHandler);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void GroupForSmartCardUsersFromUnknownDomainChanged(bool enabled, int groupId) {
      int size = 9;
      size +=  BoolMarshaller.SizeOf(enabled);
      size +=  IntMarshaller.SizeOf(groupId);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_GROUP_FOR_SMART_CARD_USERS_FROM_UNKNOWN_DOMAIN_CHANGED, mConnectionHandler);
      BoolMarshaller.Encode(msg.Writer, enabled, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, groupId, mConnectionHandler);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void EnableSmartCardPinCodeChanged(bool enabled) {
      int size = 9;
      size +=  BoolMarshaller.SizeOf(enabled);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_ENABLE_SMART_CARD_PIN_CODE_CHANGED, mConnectionHandler);
      BoolMarshaller.Encode(msg.Writer, enabled, mConnectionHandler);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
    public void EnableNfcCardPinCodeChanged(bool enabled) {
      int size = 9;
      size +=  BoolMarshaller.SizeOf(enabled);
      ByteStream msg = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(msg.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(msg.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(msg.Writer, (int)FunctionID.USERSANDGROUPSNOTIFICATIONS_ENABLE_NFC_CARD_PIN_CODE_CHANGED, mConnectionHandler);
      BoolMarshaller.Encode(msg.Writer, enabled, mConnectionHandler);
      ByteStream answer = mConnectionHandler.Send(msg, true);
      mConnectionHandler.Free(answer);
      GC.KeepAlive(this);
    }
  }
  
}
