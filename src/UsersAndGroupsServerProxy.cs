/*
 * Client-side proxy that forwards each IUsersAndGroupsServer call to one remote stub through a
 * ConnectionHandler. Every method sizes a buffer as a fixed 9-byte header plus the SizeOf of each
 * argument. It then writes the header (stub id, module id, function id) and the arguments in
 * parameter order, sends the buffer and frees the reply. Methods with a return value decode it
 * from the reply before freeing it. Structured arguments and reply handlers are encoded with the
 * shared brokers. The proxy counts the references it stands for and reports that count in one
 * REMOVE_REF message on ReleaseReferences or finalization, then unregisters itself from the
 * connection handler.
 */
using System;
using System.Collections.Generic;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{
    /// <summary>
    /// The proxy keeps no copy of remote data, only the address of the remote object: StubId picks
    /// the remote instance and mModuleId the module. Both lead every request, so a proxy built with
    /// the wrong stub id sends all of its calls to another object.
    /// </summary>
    internal class UsersAndGroupsServerProxy : IUsersAndGroupsServer, IProxy
    {
        /// <summary>
        /// Set by ReleaseReferences before anything is sent, so the finalizer skips the release
        /// once it has already been done explicitly.
        /// </summary>
        private bool mDisposed;
        /// <summary>
        /// Only channel for allocating request buffers, sending them, freeing replies and
        /// unregistering the proxy; it is assigned once, in the constructor.
        /// </summary>
        private ConnectionHandler mConnectionHandler;
        /// <summary>
        /// Passed to the marshallers of structured values, id and privilege lists and handler
        /// interfaces. It is not passed to the Int, Byte, Bool, String, AuthenticationMode or
        /// ValidateNetworkUsernameResult marshallers.
        /// </summary>
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Resolved once from the connection handler by the name "aai" and then written as the
        /// single byte after StubId in every header.
        /// </summary>
        private byte mModuleId;
        /// <summary>
        /// First field of every request, and the key under which ReleaseReferences removes this
        /// proxy from the connection handler.
        /// </summary>
        public int StubId { get; }
        /// <summary>
        /// Starts at 1 for the reference the proxy was created with. IncreaseReferenceCount adds
        /// one for each further reference, and ReleaseReferences sends the total in one message:
        /// after two increases it sends 3.
        /// </summary>
        private int mReferenceCount = 1;

        /// <summary>
        /// Needs a ConnectionHandler that can resolve the module name, because the module id is
        /// fetched here once and reused for every call.
        /// </summary>
        internal UsersAndGroupsServerProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            // A lookup done per call would cost a round of work on each request; caching it means
            // a module id change after construction is not seen by this proxy.
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        /// <summary>
        /// Finalizer that gives back the remote references when no explicit ReleaseReferences call
        /// happened. Any exception is swallowed, because in .NET an exception escaping a finalizer
        /// ends the process.
        /// </summary>
        ~UsersAndGroupsServerProxy()
        {
            try
            {
                // Skipping the call when mDisposed is set prevents a second REMOVE_REF for
                // references already released by an explicit call.
                if (!mDisposed)
                    ReleaseReferences();
            }
            catch (Exception)
            {
                // Nothing to do, let quietly die.
            }
        }

        /// <summary>
        /// Tells the remote side to drop every reference this proxy stands for, then unregisters
        /// the proxy locally. The remote message is only attempted while connected, but the local
        /// RemoveProxy runs in either case, so the handler stops tracking this stub id even after a
        /// disconnect.
        /// </summary>
        public void ReleaseReferences()
        {
            // Set first, before the send that may throw, so that the finalizer does not try the
            // same release again later.
            mDisposed = true;
            // Without a connection there is no remote side to tell, so only the local
            // unregistration happens.
            if (mConnectionHandler.IsConnected)
            {
                // Thirteen bytes: the 9 bytes every request reserves for its header, plus room for
                // the one reference-count int written last.
                ByteStream buffer = mConnectionHandler.Allocate(13);
                IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER__REMOVE_REF, mConnectionHandler);
                // The whole accumulated count, not 1, so a single message balances the initial
                // reference and every IncreaseReferenceCount.
                IntMarshaller.Encode(buffer.Writer, mReferenceCount, mConnectionHandler);
                // The reply carries nothing to read here; it is only handed back to the connection
                // handler to be freed.
                var reply = mConnectionHandler.Send(buffer, true);
                mConnectionHandler.Free(reply);
            }

            // Runs whether or not a message was sent, so after this call the handler no longer
            // maps StubId to this proxy.
            mConnectionHandler.RemoveProxy(StubId);
        }

        /// <summary>
        /// Records one more reference to the same remote stub, to be given back together by
        /// ReleaseReferences. The lock on this serialises increments from threads calling at the
        /// same time.
        /// </summary>
        public void IncreaseReferenceCount()
        {
            lock (this)
            {
                mReferenceCount++;
            }
        }

        /// <summary>
        /// Registers observer by encoding it with the shared brokers after the header. Unsubscribe
        /// builds the identical message with another function id, so the same object should be
        /// passed to both.
        /// </summary>
        public void Subscribe(IUsersAndGroupsNotifications observer)
        {
            // The fixed 9 bytes reserve room for the three header fields written first: stub id,
            // module id and function id. Every method starts from this value and adds the size of
            // each argument it encodes.
            int bufferLength = 9;
            // SizeOf must describe exactly what Encode writes further down, or the allocated
            // length will not match the bytes written into the buffer.
            bufferLength += UsersAndGroupsNotificationsMarshaller.SizeOf(observer);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SUBSCRIBE, mConnectionHandler);
            // The observer is encoded with the connection handler and the brokers, the same path
            // used for every reply-handler interface in this class.
            UsersAndGroupsNotificationsMarshaller.Encode(buffer.Writer, observer, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            // GC.KeepAlive keeps the observer and this proxy reachable until the send has
            // returned. Without it, the proxy could be finalized in the middle of the call, and
            // its finalizer would send REMOVE_REF while this request is still in progress.
            GC.KeepAlive(observer);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Mirror of Subscribe with the UNSUBSCRIBE function id. The observer is sized and encoded
        /// the same way.
        /// </summary>
        public void Unsubscribe(IUsersAndGroupsNotifications observer)
        {
            int bufferLength = 9;
            bufferLength += UsersAndGroupsNotificationsMarshaller.SizeOf(observer);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_UNSUBSCRIBE, mConnectionHandler);
            UsersAndGroupsNotificationsMarshaller.Encode(buffer.Writer, observer, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(observer);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Asks for userToAdd to be added. Nothing is decoded from the reply, so any outcome for
        /// the caller can only come through replyHandler, which is encoded right after the user.
        /// </summary>
        public void AddLocalUser(LocalUser userToAdd, IEditUserReplyHandler replyHandler)
        {
            // Size is the 9-byte header plus the user's and the handler's encoded sizes. If, say,
            // the user took 40 bytes and the handler 8, then 9 + 40 + 8 = 57 bytes would be
            // allocated.
            int bufferLength = 9;
            bufferLength += LocalUserMarshaller.SizeOf(userToAdd);
            bufferLength += EditUserReplyHandlerMarshaller.SizeOf(replyHandler);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_ADD_LOCAL_USER, mConnectionHandler);
            LocalUserMarshaller.Encode(buffer.Writer, userToAdd, mConnectionHandler, mBrokers);
            EditUserReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);
            // Passes false as the second Send argument where most methods here pass true. The
            // methods differ in this flag one by one, so keep each value as it is when editing.
            var reply = mConnectionHandler.Send(buffer, false);
            mConnectionHandler.Free(reply);

            // Only the handler and the proxy are kept alive; the user object is not referred to
            // after it has been encoded.
            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Removes several users in one request. The ids go through IdListMarshaller, the same
        /// encoder used for group ids and membership lists, so every id list in this class has one
        /// wire form.
        /// </summary>
        public void RemoveLocalUsers(List<int> userIds, IReplyHandler replyHandler)
        {
            int bufferLength = 9;
            bufferLength += IdListMarshaller.SizeOf(userIds);
            bufferLength += ReplyHandlerMarshaller.SizeOf(replyHandler);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_REMOVE_LOCAL_USERS, mConnectionHandler);
            // The list is written between the header and the handler, matching the order of the
            // size sum above.
            IdListMarshaller.Encode(buffer.Writer, userIds, mConnectionHandler, mBrokers);
            ReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same layout as AddLocalUser with the UPDATE function id, and also sent with false as the
        /// Send flag.
        /// </summary>
        public void UpdateLocalUser(LocalUser userToUpdate, IEditUserReplyHandler replyHandler)
        {
            int bufferLength = 9;
            bufferLength += LocalUserMarshaller.SizeOf(userToUpdate);
            bufferLength += EditUserReplyHandlerMarshaller.SizeOf(replyHandler);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_UPDATE_LOCAL_USER, mConnectionHandler);
            LocalUserMarshaller.Encode(buffer.Writer, userToUpdate, mConnectionHandler, mBrokers);
            EditUserReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, false);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sends one user id and a list of group ids for that user, followed by the handler.
        /// </summary>
        public void SetLocalUserGroupMembership(int userId, List<int> memberOfGroups, IEditGroupMembershipReplyHandler replyHandler)
        {
            // For a user in groups [3, 5], the size is 9 + IntMarshaller.SizeOf(userId) +
            // IdListMarshaller.SizeOf of the two-element list + the handler size.
            int bufferLength = 9;
            bufferLength += IntMarshaller.SizeOf(userId);
            bufferLength += IdListMarshaller.SizeOf(memberOfGroups);
            bufferLength += EditGroupMembershipReplyHandlerMarshaller.SizeOf(replyHandler);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SET_LOCAL_USER_GROUP_MEMBERSHIP, mConnectionHandler);
            // The user id is written as a plain int right after the header, before the list, so
            // the first argument field is always this id.
            IntMarshaller.Encode(buffer.Writer, userId, mConnectionHandler);
            IdListMarshaller.Encode(buffer.Writer, memberOfGroups, mConnectionHandler, mBrokers);
            EditGroupMembershipReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Group-side counterpart of SetLocalUserGroupMembership. It uses the same layout and
        /// handler type, with one group id followed by a list of user ids.
        /// </summary>
        public void SetGroupMembers(int groupId, List<int> usersInGroup, IEditGroupMembershipReplyHandler replyHandler)
        {
            int bufferLength = 9;
            bufferLength += IntMarshaller.SizeOf(groupId);
            bufferLength += IdListMarshaller.SizeOf(usersInGroup);
            bufferLength += EditGroupMembershipReplyHandlerMarshaller.SizeOf(replyHandler);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SET_GROUP_MEMBERS, mConnectionHandler);
            // A group id here and a user id in SetLocalUserGroupMembership occupy the same
            // position, so only the function id tells the two requests apart.
            IntMarshaller.Encode(buffer.Writer, groupId, mConnectionHandler);
            IdListMarshaller.Encode(buffer.Writer, usersInGroup, mConnectionHandler, mBrokers);
            EditGroupMembershipReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// AddGroup and UpdateGroup differ only in the function id. Both write the group and then
        /// its handler, and both send with true, unlike the local-user edits, which send with
        /// false.
        /// </summary>
        public void AddGroup(Group groupToAdd, IEditGroupReplyHandler replyHandler)
        {
            int bufferLength = 9;
            bufferLength += GroupMarshaller.SizeOf(groupToAdd);
            bufferLength += EditGroupReplyHandlerMarshaller.SizeOf(replyHandler);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_ADD_GROUP, mConnectionHandler);
            GroupMarshaller.Encode(buffer.Writer, groupToAdd, mConnectionHandler, mBrokers);
            EditGroupReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Group counterpart of RemoveLocalUsers, with the same id-list and IReplyHandler encoding.
        /// </summary>
        public void RemoveGroups(List<int> groupIds, IReplyHandler replyHandler)
        {
            int bufferLength = 9;
            bufferLength += IdListMarshaller.SizeOf(groupIds);
            bufferLength += ReplyHandlerMarshaller.SizeOf(replyHandler);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_REMOVE_GROUPS, mConnectionHandler);
            IdListMarshaller.Encode(buffer.Writer, groupIds, mConnectionHandler, mBrokers);
            ReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }

        public void UpdateGroup(Group groupToUpdate, IEditGroupReplyHandler replyHandler)
        {
            int bufferLength = 9;
            bufferLength += GroupMarshaller.SizeOf(groupToUpdate);
            bufferLength += EditGroupReplyHandlerMarshaller.SizeOf(replyHandler);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_UPDATE_GROUP, mConnectionHandler);
            GroupMarshaller.Encode(buffer.Writer, groupToUpdate, mConnectionHandler, mBrokers);
            EditGroupReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The fields go in this order: user, password as a plain string, the minimal privilege
        /// list, then the handler. The size sum and the encodes must stay in this same order.
        /// </summary>
        public void LogInUserAtMachine(global::Ixvera.IFace.Userlogin.UserLoginId user, string plainTextPassword, List<global::Ixvera.IFace.Userlogin.Privilege> minimalPrivileges, IAuthenticationReplyHandler replyHandler)
        {
            int bufferLength = 9;
            bufferLength += global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.SizeOf(user);
            bufferLength += StringMarshaller.SizeOf(plainTextPassword);
            // The privilege list uses the marshaller from the Userlogin namespace and is encoded
            // with the brokers, unlike the password string.
            bufferLength += global::Ixvera.IFace.Userlogin.PrivilegeListMarshaller.SizeOf(minimalPrivileges);
            bufferLength += AuthenticationReplyHandlerMarshaller.SizeOf(replyHandler);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_LOG_IN_USER_AT_MACHINE, mConnectionHandler);
            global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Encode(buffer.Writer, user, mConnectionHandler, mBrokers);
            StringMarshaller.Encode(buffer.Writer, plainTextPassword, mConnectionHandler);
            global::Ixvera.IFace.Userlogin.PrivilegeListMarshaller.Encode(buffer.Writer, minimalPrivileges, mConnectionHandler, mBrokers);
            AuthenticationReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);
            // Sent with false as the flag. No result is decoded, so the login outcome can only
            // reach the caller through replyHandler.
            var reply = mConnectionHandler.Send(buffer, false);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Unlike LogInUserAtMachine, no password is sent: the logged-in user object is encoded
        /// whole, and the request goes with true as the Send flag.
        /// </summary>
        public void LogInExternalUserAtMachine(global::Ixvera.IFace.Userlogin.LoggedInUser user, IExternalUserReplyHandler replyHandler)
        {
            int bufferLength = 9;
            bufferLength += global::Ixvera.IFace.Userlogin.LoggedInUserMarshaller.SizeOf(user);
            bufferLength += ExternalUserReplyHandlerMarshaller.SizeOf(replyHandler);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_LOG_IN_EXTERNAL_USER_AT_MACHINE, mConnectionHandler);
            global::Ixvera.IFace.Userlogin.LoggedInUserMarshaller.Encode(buffer.Writer, user, mConnectionHandler, mBrokers);
            ExternalUserReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The session is identified only by the int written after the header; the handler follows
        /// it.
        /// </summary>
        public void LogOutUserAtMachine(int sessionId, IReplyHandler replyHandler)
        {
            int bufferLength = 9;
            bufferLength += IntMarshaller.SizeOf(sessionId);
            bufferLength += ReplyHandlerMarshaller.SizeOf(replyHandler);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_LOG_OUT_USER_AT_MACHINE, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, sessionId, mConnectionHandler);
            ReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Has neither a handler nor a result. The reply is freed unread, and only the proxy itself
        /// needs GC.KeepAlive.
        /// </summary>
        public void ReportActivityAtMachine(int sessionId)
        {
            int bufferLength = 9;
            bufferLength += IntMarshaller.SizeOf(sessionId);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_REPORT_ACTIVITY_AT_MACHINE, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, sessionId, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns a value, so unlike the handler-based calls it reads the result out of the reply
        /// before freeing it.
        /// </summary>
        public string CreateNonce(global::Ixvera.IFace.Userlogin.UserLoginId user)
        {
            int bufferLength = 9;
            bufferLength += global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.SizeOf(user);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_CREATE_NONCE, mConnectionHandler);
            global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Encode(buffer.Writer, user, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, true);
            // A null reply, which the message ties to a lost connection, is caught by Dus.Assert
            // here, because there would be no reader to decode the result from.
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'UsersAndGroupsServer.CreateNonce' has a return value or out params!");
            // Decoded before Free, since the reader belongs to the reply buffer that Free hands
            // back to the connection handler.
            string __result = StringMarshaller.Decode(reply.Reader, mConnectionHandler);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
            return __result;
        }

        /// <summary>
        /// Handler-based form of AuthenticateUserNotAtMachineSync: the same four arguments in the
        /// same order, plus the handler, and no return value.
        /// </summary>
        public void AuthenticateUserNotAtMachine(global::Ixvera.IFace.Userlogin.UserLoginId user, string hostname, string plainTextPassword, List<global::Ixvera.IFace.Userlogin.Privilege> minimalPrivileges, IAuthenticationReplyHandler replyHandler)
        {
            int bufferLength = 9;
            bufferLength += global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.SizeOf(user);
            // The hostname and the password are both strings sized by StringMarshaller. Swapping
            // their encode order would change their meaning without changing the buffer size.
            bufferLength += StringMarshaller.SizeOf(hostname);
            bufferLength += StringMarshaller.SizeOf(plainTextPassword);
            bufferLength += global::Ixvera.IFace.Userlogin.PrivilegeListMarshaller.SizeOf(minimalPrivileges);
            bufferLength += AuthenticationReplyHandlerMarshaller.SizeOf(replyHandler);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_AUTHENTICATE_USER_NOT_AT_MACHINE, mConnectionHandler);
            global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Encode(buffer.Writer, user, mConnectionHandler, mBrokers);
            StringMarshaller.Encode(buffer.Writer, hostname, mConnectionHandler);
            StringMarshaller.Encode(buffer.Writer, plainTextPassword, mConnectionHandler);
            global::Ixvera.IFace.Userlogin.PrivilegeListMarshaller.Encode(buffer.Writer, minimalPrivileges, mConnectionHandler, mBrokers);
            AuthenticationReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);
            // Sent with false as the flag, the same as the synchronous variant below.
            var reply = mConnectionHandler.Send(buffer, false);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same request body as AuthenticateUserNotAtMachine without the handler. The result comes
        /// back in the reply instead of through a callback.
        /// </summary>
        public AuthenticateUserNotAtMachineResult AuthenticateUserNotAtMachineSync(global::Ixvera.IFace.Userlogin.UserLoginId user, string hostname, string plainTextPassword, List<global::Ixvera.IFace.Userlogin.Privilege> minimalPrivileges)
        {
            int bufferLength = 9;
            bufferLength += global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.SizeOf(user);
            bufferLength += StringMarshaller.SizeOf(hostname);
            bufferLength += StringMarshaller.SizeOf(plainTextPassword);
            bufferLength += global::Ixvera.IFace.Userlogin.PrivilegeListMarshaller.SizeOf(minimalPrivileges);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_AUTHENTICATE_USER_NOT_AT_MACHINE_SYNC, mConnectionHandler);
            global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Encode(buffer.Writer, user, mConnectionHandler, mBrokers);
            StringMarshaller.Encode(buffer.Writer, hostname, mConnectionHandler);
            StringMarshaller.Encode(buffer.Writer, plainTextPassword, mConnectionHandler);
            global::Ixvera.IFace.Userlogin.PrivilegeListMarshaller.Encode(buffer.Writer, minimalPrivileges, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, false);
            // A missing reply is asserted against, as in every method here that returns a value.
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'UsersAndGroupsServer.AuthenticateUserNotAtMachineSync' has a return value or out params!");
            // Decoded with mBrokers, unlike the string and bool results of the other returning
            // calls.
            AuthenticateUserNotAtMachineResult __result = AuthenticateUserNotAtMachineResultMarshaller.Decode(reply.Reader, mConnectionHandler, mBrokers);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
            return __result;
        }

        /// <summary>
        /// Takes no arguments, so the buffer is exactly the 9-byte header. The answer is a single
        /// bool read from the reply.
        /// </summary>
        public bool IsAnyUserAllowedToAccessJob()
        {
            int bufferLength = 9;

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_IS_ANY_USER_ALLOWED_TO_ACCESS_JOB, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'UsersAndGroupsServer.IsAnyUserAllowedToAccessJob' has a return value or out params!");
            bool __result = BoolMarshaller.Decode(reply.Reader, mConnectionHandler);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
            return __result;
        }

        /// <summary>
        /// Sends the logged-in user, then the job owner's name, and returns the bool decoded from
        /// the reply.
        /// </summary>
        public bool IsUserAllowedToAccessJob(global::Ixvera.IFace.Userlogin.LoggedInUser user, string jobOwnerUserName)
        {
            int bufferLength = 9;
            bufferLength += global::Ixvera.IFace.Userlogin.LoggedInUserMarshaller.SizeOf(user);
            bufferLength += StringMarshaller.SizeOf(jobOwnerUserName);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_IS_USER_ALLOWED_TO_ACCESS_JOB, mConnectionHandler);
            global::Ixvera.IFace.Userlogin.LoggedInUserMarshaller.Encode(buffer.Writer, user, mConnectionHandler, mBrokers);
            StringMarshaller.Encode(buffer.Writer, jobOwnerUserName, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'UsersAndGroupsServer.IsUserAllowedToAccessJob' has a return value or out params!");
            bool __result = BoolMarshaller.Decode(reply.Reader, mConnectionHandler);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
            return __result;
        }

        /// <summary>
        /// Both the current and the new password travel as plain strings, current first. Because
        /// both use StringMarshaller, swapping them would go unnoticed in size but change their
        /// meaning.
        /// </summary>
        public void ChangePassword(global::Ixvera.IFace.Userlogin.UserLoginId user, string plainTextCurrentPassword, string plainTextNewPassword, IChangePasswordReplyHandler replyHandler)
        {
            int bufferLength = 9;
            bufferLength += global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.SizeOf(user);
            bufferLength += StringMarshaller.SizeOf(plainTextCurrentPassword);
            bufferLength += StringMarshaller.SizeOf(plainTextNewPassword);
            bufferLength += ChangePasswordReplyHandlerMarshaller.SizeOf(replyHandler);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_CHANGE_PASSWORD, mConnectionHandler);
            global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Encode(buffer.Writer, user, mConnectionHandler, mBrokers);
            StringMarshaller.Encode(buffer.Writer, plainTextCurrentPassword, mConnectionHandler);
            StringMarshaller.Encode(buffer.Writer, plainTextNewPassword, mConnectionHandler);
            ChangePasswordReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, false);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the token string read from the reply. This is one of the returning calls that
        /// send with false as the flag.
        /// </summary>
        public string GetPasswordResetToken(global::Ixvera.IFace.Userlogin.UserLoginId user)
        {
            int bufferLength = 9;
            bufferLength += global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.SizeOf(user);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_GET_PASSWORD_RESET_TOKEN, mConnectionHandler);
            global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Encode(buffer.Writer, user, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, false);
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'UsersAndGroupsServer.GetPasswordResetToken' has a return value or out params!");
            string __result = StringMarshaller.Decode(reply.Reader, mConnectionHandler);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
            return __result;
        }

        /// <summary>
        /// Sends the user followed by the token to check, and returns the bool read from the reply.
        /// </summary>
        public bool IsPasswordResetTokenValid(global::Ixvera.IFace.Userlogin.UserLoginId user, string checkedToken)
        {
            int bufferLength = 9;
            bufferLength += global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.SizeOf(user);
            bufferLength += StringMarshaller.SizeOf(checkedToken);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_IS_PASSWORD_RESET_TOKEN_VALID, mConnectionHandler);
            global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Encode(buffer.Writer, user, mConnectionHandler, mBrokers);
            StringMarshaller.Encode(buffer.Writer, checkedToken, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'UsersAndGroupsServer.IsPasswordResetTokenValid' has a return value or out params!");
            bool __result = BoolMarshaller.Decode(reply.Reader, mConnectionHandler);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
            return __result;
        }

        /// <summary>
        /// Like ChangePassword but without a current password. It uses the same handler type and
        /// marshaller.
        /// </summary>
        public void ResetPassword(global::Ixvera.IFace.Userlogin.UserLoginId user, string plainTextNewPassword, IChangePasswordReplyHandler replyHandler)
        {
            int bufferLength = 9;
            bufferLength += global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.SizeOf(user);
            bufferLength += StringMarshaller.SizeOf(plainTextNewPassword);
            bufferLength += ChangePasswordReplyHandlerMarshaller.SizeOf(replyHandler);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_RESET_PASSWORD, mConnectionHandler);
            global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Encode(buffer.Writer, user, mConnectionHandler, mBrokers);
            StringMarshaller.Encode(buffer.Writer, plainTextNewPassword, mConnectionHandler);
            ChangePasswordReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, false);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sends only the password and returns the list of complexity errors, decoded from the
        /// reply with the brokers.
        /// </summary>
        public List<PasswordComplexityError> CheckPasswordComplexity(string plainTextPassword)
        {
            int bufferLength = 9;
            bufferLength += StringMarshaller.SizeOf(plainTextPassword);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_CHECK_PASSWORD_COMPLEXITY, mConnectionHandler);
            StringMarshaller.Encode(buffer.Writer, plainTextPassword, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, false);
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'UsersAndGroupsServer.CheckPasswordComplexity' has a return value or out params!");
            List<PasswordComplexityError> __result = PasswordComplexityErrorsMarshaller.Decode(reply.Reader, mConnectionHandler, mBrokers);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
            return __result;
        }

        /// <summary>
        /// Sends a whole LocalUser rather than an id, and returns the string read from the reply.
        /// </summary>
        public string GetUserPrincipalName(LocalUser user)
        {
            int bufferLength = 9;
            bufferLength += LocalUserMarshaller.SizeOf(user);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_GET_USER_PRINCIPAL_NAME, mConnectionHandler);
            LocalUserMarshaller.Encode(buffer.Writer, user, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, true);
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'UsersAndGroupsServer.GetUserPrincipalName' has a return value or out params!");
            string __result = StringMarshaller.Decode(reply.Reader, mConnectionHandler);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
            return __result;
        }

        /// <summary>
        /// Sends a user name and decodes the structured result without the brokers, unlike the list
        /// and authentication results.
        /// </summary>
        public ValidateNetworkUsernameResult ValidateNetworkUsername(string userName)
        {
            int bufferLength = 9;
            bufferLength += StringMarshaller.SizeOf(userName);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_VALIDATE_NETWORK_USERNAME, mConnectionHandler);
            StringMarshaller.Encode(buffer.Writer, userName, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'UsersAndGroupsServer.ValidateNetworkUsername' has a return value or out params!");
            // ValidateNetworkUsernameResultMarshaller.Decode takes no brokers argument, so this
            // result is read from the reply bytes alone.
            ValidateNetworkUsernameResult __result = ValidateNetworkUsernameResultMarshaller.Decode(reply.Reader, mConnectionHandler);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
            return __result;
        }

        /// <summary>
        /// The configuration setters in this class share one shape. Each writes the header and one
        /// or two plain values, sends with true, frees the reply unread and keeps only the proxy
        /// alive.
        /// </summary>
        public void SetAuthenticationMode(AuthenticationMode mode)
        {
            int bufferLength = 9;
            bufferLength += AuthenticationModeMarshaller.SizeOf(mode);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SET_AUTHENTICATION_MODE, mConnectionHandler);
            AuthenticationModeMarshaller.Encode(buffer.Writer, mode, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The flag's size comes from BoolMarshaller.SizeOf, not from a constant, so it matches
        /// whatever BoolMarshaller.Encode writes.
        /// </summary>
        public void SetUserSessionTimerExpirationEnabled(bool enabled)
        {
            int bufferLength = 9;
            bufferLength += BoolMarshaller.SizeOf(enabled);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SET_USER_SESSION_TIMER_EXPIRATION_ENABLED, mConnectionHandler);
            BoolMarshaller.Encode(buffer.Writer, enabled, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The timeout is sent as given. The proxy does no range check, so zero or negative values
        /// reach the server unchanged.
        /// </summary>
        public void SetUserSessionTimeout(int timeout)
        {
            int bufferLength = 9;
            bufferLength += IntMarshaller.SizeOf(timeout);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SET_USER_SESSION_TIMEOUT, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, timeout, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets only the on/off switch. The limit itself is sent by SetMaxNofFailedPasswordAttempts
        /// in a separate request, so a caller setting both sends two messages.
        /// </summary>
        public void SetDisableUserAfterTooManyFailedPasswordAttempts(bool enabled)
        {
            int bufferLength = 9;
            bufferLength += BoolMarshaller.SizeOf(enabled);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SET_DISABLE_USER_AFTER_TOO_MANY_FAILED_PASSWORD_ATTEMPTS, mConnectionHandler);
            BoolMarshaller.Encode(buffer.Writer, enabled, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The limit is forwarded as given; no value is rejected or clamped on this side.
        /// </summary>
        public void SetMaxNofFailedPasswordAttempts(int max)
        {
            int bufferLength = 9;
            bufferLength += IntMarshaller.SizeOf(max);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SET_MAX_NOF_FAILED_PASSWORD_ATTEMPTS, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, max, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// One bool after the header, with the same size and send pattern as the other flag
        /// setters.
        /// </summary>
        public void SetRequireFullyQualifiedJobOwner(bool requireFullyQualifiedJobOwner)
        {
            int bufferLength = 9;
            bufferLength += BoolMarshaller.SizeOf(requireFullyQualifiedJobOwner);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SET_REQUIRE_FULLY_QUALIFIED_JOB_OWNER, mConnectionHandler);
            BoolMarshaller.Encode(buffer.Writer, requireFullyQualifiedJobOwner, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Switches the checking on or off on its own. The length, mixed, digit and special
        /// settings below are each sent in their own request.
        /// </summary>
        public void SetCheckPasswordComplexityEnabled(bool enabled)
        {
            int bufferLength = 9;
            bufferLength += BoolMarshaller.SizeOf(enabled);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SET_CHECK_PASSWORD_COMPLEXITY_ENABLED, mConnectionHandler);
            BoolMarshaller.Encode(buffer.Writer, enabled, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The minimum length is forwarded as given, including zero or negative values.
        /// </summary>
        public void SetPasswordMinLength(int minLength)
        {
            int bufferLength = 9;
            bufferLength += IntMarshaller.SizeOf(minLength);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SET_PASSWORD_MIN_LENGTH, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, minLength, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// One bool after the header. What counts as mixed is not decided in this class.
        /// </summary>
        public void SetPasswordRequireMixed(bool required)
        {
            int bufferLength = 9;
            bufferLength += BoolMarshaller.SizeOf(required);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SET_PASSWORD_REQUIRE_MIXED, mConnectionHandler);
            BoolMarshaller.Encode(buffer.Writer, required, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The digit count is forwarded as given, like the other password rule values.
        /// </summary>
        public void SetPasswordMinDigits(int minDigits)
        {
            int bufferLength = 9;
            bufferLength += IntMarshaller.SizeOf(minDigits);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SET_PASSWORD_MIN_DIGITS, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, minDigits, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same pattern as SetPasswordMinDigits with its own function id.
        /// </summary>
        public void SetPasswordMinSpecial(int minSpecial)
        {
            int bufferLength = 9;
            bufferLength += IntMarshaller.SizeOf(minSpecial);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SET_PASSWORD_MIN_SPECIAL, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, minSpecial, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The day count is forwarded as given. This proxy applies no unit conversion or range.
        /// </summary>
        public void SetPasswordWarnAgeDays(int warnAgeDays)
        {
            int bufferLength = 9;
            bufferLength += IntMarshaller.SizeOf(warnAgeDays);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SET_PASSWORD_WARN_AGE_DAYS, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, warnAgeDays, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Two values go in one request: the bool first, then the group id, matching the parameter
        /// order. The group id is sent even when enabled is false.
        /// </summary>
        public void SetGroupForSmartCardUsersFromUnknownDomain(bool enabled, int groupId)
        {
            int bufferLength = 9;
            bufferLength += BoolMarshaller.SizeOf(enabled);
            bufferLength += IntMarshaller.SizeOf(groupId);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SET_GROUP_FOR_SMART_CARD_USERS_FROM_UNKNOWN_DOMAIN, mConnectionHandler);
            BoolMarshaller.Encode(buffer.Writer, enabled, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, groupId, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Smart-card counterpart of SetEnableNfcCardPinCode, with the same single-bool body and a
        /// separate function id.
        /// </summary>
        public void SetEnableSmartCardPinCode(bool enabled)
        {
            int bufferLength = 9;
            bufferLength += BoolMarshaller.SizeOf(enabled);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SET_ENABLE_SMART_CARD_PIN_CODE, mConnectionHandler);
            BoolMarshaller.Encode(buffer.Writer, enabled, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Largest request in this class: three strings, two bools, an int, the password string and
        /// the handler, written in exactly the parameter order.
        /// </summary>
        public void TestSmartCard(string userPrincipalName, string certificateHash, string certificateSubject, bool requirePinCode, bool acceptCardsFromUnknownDomains, int groupForCardsFromUnknownDomains, string plainTextPassword, ITestSmartCardReplyHandler testSmartCardReplyHandler)
        {
            // With all four strings empty, for example, the size is 9 plus four empty-string
            // sizes, two bool sizes, one int size and the handler size. None of these sizes are
            // constants in this class.
            int bufferLength = 9;
            bufferLength += StringMarshaller.SizeOf(userPrincipalName);
            bufferLength += StringMarshaller.SizeOf(certificateHash);
            bufferLength += StringMarshaller.SizeOf(certificateSubject);
            bufferLength += BoolMarshaller.SizeOf(requirePinCode);
            bufferLength += BoolMarshaller.SizeOf(acceptCardsFromUnknownDomains);
            bufferLength += IntMarshaller.SizeOf(groupForCardsFromUnknownDomains);
            // The password is sized last among the strings because it is encoded after the int,
            // just before the handler.
            bufferLength += StringMarshaller.SizeOf(plainTextPassword);
            bufferLength += TestSmartCardReplyHandlerMarshaller.SizeOf(testSmartCardReplyHandler);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_TEST_SMART_CARD, mConnectionHandler);
            StringMarshaller.Encode(buffer.Writer, userPrincipalName, mConnectionHandler);
            StringMarshaller.Encode(buffer.Writer, certificateHash, mConnectionHandler);
            StringMarshaller.Encode(buffer.Writer, certificateSubject, mConnectionHandler);
            BoolMarshaller.Encode(buffer.Writer, requirePinCode, mConnectionHandler);
            BoolMarshaller.Encode(buffer.Writer, acceptCardsFromUnknownDomains, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, groupForCardsFromUnknownDomains, mConnectionHandler);
            StringMarshaller.Encode(buffer.Writer, plainTextPassword, mConnectionHandler);
            TestSmartCardReplyHandlerMarshaller.Encode(buffer.Writer, testSmartCardReplyHandler, mConnectionHandler, mBrokers);
            // Sent with false as the flag, like TestNfcCard and TestNfcCardPinCode.
            var reply = mConnectionHandler.Send(buffer, false);
            mConnectionHandler.Free(reply);

            // The handler parameter has another name here, but it is kept alive in the same way as
            // replyHandler in the other calls.
            GC.KeepAlive(testSmartCardReplyHandler);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// NFC counterpart of SetEnableSmartCardPinCode, with the same single-bool body and
        /// pattern.
        /// </summary>
        public void SetEnableNfcCardPinCode(bool enabled)
        {
            int bufferLength = 9;
            bufferLength += BoolMarshaller.SizeOf(enabled);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_SET_ENABLE_NFC_CARD_PIN_CODE, mConnectionHandler);
            BoolMarshaller.Encode(buffer.Writer, enabled, mConnectionHandler);
            var reply = mConnectionHandler.Send(buffer, true);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sends only the formatted uid string and the handler, and returns nothing.
        /// </summary>
        public void TestNfcCard(string formattedUid, ITestNfcCardReplyHandler replyHandler)
        {
            int bufferLength = 9;
            bufferLength += StringMarshaller.SizeOf(formattedUid);
            bufferLength += TestNfcCardReplyHandlerMarshaller.SizeOf(replyHandler);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_TEST_NFC_CARD, mConnectionHandler);
            StringMarshaller.Encode(buffer.Writer, formattedUid, mConnectionHandler);
            TestNfcCardReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);
            var reply = mConnectionHandler.Send(buffer, false);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Here the user argument is a UserLoginId, not an int, and it is encoded with the brokers
        /// before the PIN string.
        /// </summary>
        public void TestNfcCardPinCode(global::Ixvera.IFace.Userlogin.UserLoginId userId, string plainTextPinCode, ITestNfcCardPinCodeReplyHandler replyHandler)
        {
            int bufferLength = 9;
            bufferLength += global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.SizeOf(userId);
            bufferLength += StringMarshaller.SizeOf(plainTextPinCode);
            bufferLength += TestNfcCardPinCodeReplyHandlerMarshaller.SizeOf(replyHandler);

            ByteStream buffer = mConnectionHandler.Allocate(bufferLength);
            IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(buffer.Writer, (int)FunctionID.USERSANDGROUPSSERVER_TEST_NFC_CARD_PIN_CODE, mConnectionHandler);
            global::Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Encode(buffer.Writer, userId, mConnectionHandler, mBrokers);
            StringMarshaller.Encode(buffer.Writer, plainTextPinCode, mConnectionHandler);
            TestNfcCardPinCodeReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);
            // Sent with false as the flag. No result is read, so the test outcome can only reach
            // the caller through replyHandler.
            var reply = mConnectionHandler.Send(buffer, false);
            mConnectionHandler.Free(reply);

            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }
    }
}
