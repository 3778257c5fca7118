/*
 * Dispatches incoming byte requests to an IUsersAndGroupsServer implementation held in Instance.
 * Receive skips a leading byte and reads an Int32 function id. The matching case then decodes that
 * method's arguments from the same reader in a fixed order, hands the request buffer back with
 * ch.Free, calls Instance and builds the reply. The reply is zero bytes for methods with no return
 * value, or is sized with a marshaller's SizeOf and filled with its Encode. Callback arguments
 * arrive as ids that per-type marshallers turn into usable handler objects. LogCall marks a fixed
 * set of function ids as not to be logged, and a reference count, starting at one, is adjusted
 * either directly or through the connection.
 */
using System;
using System.CodeDom.Compiler;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{
    /// <summary>
    /// The interface that is implemented in a server application for a service
    /// usable over the Ipc connection.
    /// </summary>
    internal class UsersAndGroupsServerStub : IStub
    {
        /// <summary>
        /// Module id that the connection reports for "aai", looked up once when the stub is built.
        /// </summary>
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Starts at 1 rather than 0, so a single DecreaseReferenceCount(1) with no prior increase
        /// brings it to 0.
        /// </summary>
        private int mReferenceCount = 1;

        /// <summary>
        /// Key and id are stored as given and exposed unchanged. The connection is kept so that
        /// REMOVE_REF can route the count change through it, and instance is the object that every
        /// Receive case calls.
        /// </summary>
        internal UsersAndGroupsServerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IUsersAndGroupsServer instance)
        {
            mModuleId = ch.GetModuleId("aai");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        /// <summary>
        /// Target of every dispatched call. Receive never checks it for null, so a stub must be
        /// built with a real implementation.
        /// </summary>
        internal IUsersAndGroupsServer Instance { get; }

        public int Id { get; }
        public object Key { get; }

        /// <summary>
        /// Returns false for the thirteen listed function ids and true for every other value,
        /// including ids outside the enum. For example, USERSANDGROUPSSERVER_CHANGE_PASSWORD gives
        /// false and USERSANDGROUPSSERVER_ADD_GROUP gives true. A new method whose arguments or
        /// result should stay out of logs needs its own case added here.
        /// </summary>
        public bool LogCall(int methodId)
        {
            bool shouldLog = true;

            switch ((FunctionID)methodId)
            {
                // Add LogCalls here for functions that contain sensitive data
                
                case FunctionID.USERSANDGROUPSSERVER_ADD_LOCAL_USER:
                    shouldLog = false;
                    break;
                case FunctionID.USERSANDGROUPSSERVER_UPDATE_LOCAL_USER:
                    shouldLog = false;
                    break;
                case FunctionID.USERSANDGROUPSSERVER_LOG_IN_USER_AT_MACHINE:
                    shouldLog = false;
                    break;
                case FunctionID.USERSANDGROUPSSERVER_AUTHENTICATE_USER_NOT_AT_MACHINE:
                    shouldLog = false;
                    break;
                case FunctionID.USERSANDGROUPSSERVER_AUTHENTICATE_USER_NOT_AT_MACHINE_SYNC:
                    shouldLog = false;
                    break;
                case FunctionID.USERSANDGROUPSSERVER_CHANGE_PASSWORD:
                    shouldLog = false;
                    break;
                case FunctionID.USERSANDGROUPSSERVER_GET_PASSWORD_RESET_TOKEN:
                    shouldLog = false;
                    break;
                case FunctionID.USERSANDGROUPSSERVER_IS_PASSWORD_RESET_TOKEN_VALID:
                    shouldLog = false;
                    break;
                case FunctionID.USERSANDGROUPSSERVER_RESET_PASSWORD:
                    shouldLog = false;
                    break;
                case FunctionID.USERSANDGROUPSSERVER_CHECK_PASSWORD_COMPLEXITY:
                    shouldLog = false;
                    break;
                case FunctionID.USERSANDGROUPSSERVER_TEST_SMART_CARD:
                    shouldLog = false;
                    break;
                case FunctionID.USERSANDGROUPSSERVER_TEST_NFC_CARD:
                    shouldLog = false;
                    break;
                case FunctionID.USERSANDGROUPSSERVER_TEST_NFC_CARD_PIN_CODE:
                    shouldLog = false;
                    break;
                default:
                    shouldLog = true;
                    break;
            }

            return shouldLog;
        }

        /// <summary>
        /// Request layout: one byte, an Int32 function id, then that method's arguments. All
        /// decoders share data.Reader, so each case must read exactly the values the sender wrote
        /// and in the same order, or every later value is misread. Each handled case frees the
        /// request with ch.Free and sets toSend from ch.Allocate before breaking.
        /// </summary>
        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            // The stream we will eventually be returning.
            ByteStream toSend = null;

            // Consumes the leading byte so the reader sits on the function id. Its value takes no
            // part in dispatch.
            ByteMarshaller.Decode(data.Reader, ch);
            var funcID = IntMarshaller.Decode(data.Reader, ch);
            // The cast does not validate the number. An id with no matching member falls through
            // to the default case.
            var funcIDDecoded = (FunctionID)funcID;

            switch (funcIDDecoded)
            {
                // Releases amountHandle references for the remote side. Unlike the other cases,
                // the reply is allocated before the request is freed, and the decrement goes
                // through the connection via DecreaseReferenceCountLocked rather than straight to
                // DecreaseReferenceCount.
                case FunctionID.USERSANDGROUPSSERVER__REMOVE_REF:
            {
                var amountHandle = IntMarshaller.Decode(data.Reader, ch);

                DecreaseReferenceCountLocked(amountHandle);

                toSend = ch.Allocate(0);
                ch.Free(data);
                break;
            }

                // Subscribe and Unsubscribe each take one notifications callback, decoded from its
                // id by UsersAndGroupsNotificationsMarshaller with the brokers, and both answer
                // with an empty reply.
                case FunctionID.USERSANDGROUPSSERVER_SUBSCRIBE:
            {
                var subscriberHandle = UsersAndGroupsNotificationsMarshaller.Decode(data.Reader, ch, mBrokers);
                // The request is freed before Instance runs, so the request buffer is not held
                // while the implementation executes. The cases below keep this order.
                ch.Free(data);

                Instance.Subscribe(subscriberHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                case FunctionID.USERSANDGROUPSSERVER_UNSUBSCRIBE:
            {
                var subscriberHandle = UsersAndGroupsNotificationsMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.Unsubscribe(subscriberHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // Edit calls decode the data value first and its reply handler second. They answer
                // with a zero-length reply, so no outcome is carried in this reply stream.
                case FunctionID.USERSANDGROUPSSERVER_ADD_LOCAL_USER:
            {
                var userHandle = LocalUserMarshaller.Decode(data.Reader, ch, mBrokers);
                var replyHandlerHandle = EditUserReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.AddLocalUser(userHandle, replyHandlerHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // Removal reads a list of ids through IdListMarshaller, followed by a plain
                // ReplyHandler. The add and update cases use edit-specific handler types instead.
                case FunctionID.USERSANDGROUPSSERVER_REMOVE_LOCAL_USERS:
            {
                var userIdsHandle = IdListMarshaller.Decode(data.Reader, ch, mBrokers);
                var replyHandlerHandle = ReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.RemoveLocalUsers(userIdsHandle, replyHandlerHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // Same argument shapes and order as ADD_LOCAL_USER. Only the Instance method
                // differs, and this id is also in the LogCall exclusion list.
                case FunctionID.USERSANDGROUPSSERVER_UPDATE_LOCAL_USER:
            {
                var userHandle = LocalUserMarshaller.Decode(data.Reader, ch, mBrokers);
                var replyHandlerHandle = EditUserReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.UpdateLocalUser(userHandle, replyHandlerHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // Reads the single int user id, then the group id list, then the handler.
                // SET_GROUP_MEMBERS below reads the same three shapes with the roles of the single
                // id and the list swapped.
                case FunctionID.USERSANDGROUPSSERVER_SET_LOCAL_USER_GROUP_MEMBERSHIP:
            {
                var userIdHandle = IntMarshaller.Decode(data.Reader, ch);
                var groupIdsHandle = IdListMarshaller.Decode(data.Reader, ch, mBrokers);
                var replyHandlerHandle = EditGroupMembershipReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.SetLocalUserGroupMembership(userIdHandle, groupIdsHandle, replyHandlerHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                case FunctionID.USERSANDGROUPSSERVER_SET_GROUP_MEMBERS:
            {
                var groupIdHandle = IntMarshaller.Decode(data.Reader, ch);
                var userIdsHandle = IdListMarshaller.Decode(data.Reader, ch, mBrokers);
                var replyHandlerHandle = EditGroupMembershipReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.SetGroupMembers(groupIdHandle, userIdsHandle, replyHandlerHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // Group add and update mirror the local-user pair: a GroupMarshaller value
                // followed by an EditGroupReplyHandler. Neither is excluded from logging.
                case FunctionID.USERSANDGROUPSSERVER_ADD_GROUP:
            {
                var groupHandle = GroupMarshaller.Decode(data.Reader, ch, mBrokers);
                var replyHandlerHandle = EditGroupReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.AddGroup(groupHandle, replyHandlerHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                case FunctionID.USERSANDGROUPSSERVER_REMOVE_GROUPS:
            {
                var groupIdsHandle = IdListMarshaller.Decode(data.Reader, ch, mBrokers);
                var replyHandlerHandle = ReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.RemoveGroups(groupIdsHandle, replyHandlerHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                case FunctionID.USERSANDGROUPSSERVER_UPDATE_GROUP:
            {
                var groupHandle = GroupMarshaller.Decode(data.Reader, ch, mBrokers);
                var replyHandlerHandle = EditGroupReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.UpdateGroup(groupHandle, replyHandlerHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // Arguments are read as login id, password string, privilege list and reply
                // handler, in that order. This id is in the LogCall exclusion list, and the
                // request carries the password string.
                case FunctionID.USERSANDGROUPSSERVER_LOG_IN_USER_AT_MACHINE:
            {
                var userLoginIdHandle = Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Decode(data.Reader, ch, mBrokers);
                var plainTextPasswordHandle = StringMarshaller.Decode(data.Reader, ch);
                var privilegesHandle = Ixvera.IFace.Userlogin.PrivilegeListMarshaller.Decode(data.Reader, ch, mBrokers);
                var replyHandlerHandle = AuthenticationReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.LogInUserAtMachine(userLoginIdHandle, plainTextPasswordHandle, privilegesHandle, replyHandlerHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // Takes a logged-in user value decoded by LoggedInUserMarshaller instead of a
                // login id and password. It is not in the LogCall exclusion list.
                case FunctionID.USERSANDGROUPSSERVER_LOG_IN_EXTERNAL_USER_AT_MACHINE:
            {
                var loggedInUserHandle = Ixvera.IFace.Userlogin.LoggedInUserMarshaller.Decode(data.Reader, ch, mBrokers);
                var replyHandlerHandle = ExternalUserReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.LogInExternalUserAtMachine(loggedInUserHandle, replyHandlerHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // Logout needs only the int session id and a plain reply handler.
                case FunctionID.USERSANDGROUPSSERVER_LOG_OUT_USER_AT_MACHINE:
            {
                var sessionIdHandle = IntMarshaller.Decode(data.Reader, ch);
                var replyHandlerHandle = ReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.LogOutUserAtMachine(sessionIdHandle, replyHandlerHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // The session id is the only argument. An empty reply is still allocated, so this
                // case returns a non-null stream like every other handled case.
                case FunctionID.USERSANDGROUPSSERVER_REPORT_ACTIVITY_AT_MACHINE:
            {
                var sessionIdHandle = IntMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                Instance.ReportActivityAtMachine(sessionIdHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // Return-value pattern: the size is summed from the marshaller's SizeOf before
                // Allocate, then Encode writes into toSend.Writer. SizeOf and Encode must agree on
                // the byte count for the same value, or the reply buffer will not match what is
                // written.
                case FunctionID.USERSANDGROUPSSERVER_CREATE_NONCE:
            {
                var userLoginIdHandle = Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                var nonceReturn = Instance.CreateNonce(userLoginIdHandle);

                var size = 0;
                size += StringMarshaller.SizeOf(nonceReturn);
                toSend = ch.Allocate(size);
                StringMarshaller.Encode(toSend.Writer, nonceReturn, ch);
                break;
            }

                // Reads the same first four arguments as the sync variant below, plus a trailing
                // reply handler, and answers with an empty reply.
                case FunctionID.USERSANDGROUPSSERVER_AUTHENTICATE_USER_NOT_AT_MACHINE:
            {
                var userLoginIdHandle = Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Decode(data.Reader, ch, mBrokers);
                var hostnameHandle = StringMarshaller.Decode(data.Reader, ch);
                var plainTextPasswordHandle = StringMarshaller.Decode(data.Reader, ch);
                var privilegesHandle = Ixvera.IFace.Userlogin.PrivilegeListMarshaller.Decode(data.Reader, ch, mBrokers);
                var replyHandlerHandle = AuthenticationReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.AuthenticateUserNotAtMachine(userLoginIdHandle, hostnameHandle, plainTextPasswordHandle, privilegesHandle, replyHandlerHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // Sync variant: no reply handler is read. The result object is marshalled into the
                // reply, and its Encode takes mBrokers as well as the connection.
                case FunctionID.USERSANDGROUPSSERVER_AUTHENTICATE_USER_NOT_AT_MACHINE_SYNC:
            {
                var userLoginIdHandle = Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Decode(data.Reader, ch, mBrokers);
                var hostnameHandle = StringMarshaller.Decode(data.Reader, ch);
                var plainTextPasswordHandle = StringMarshaller.Decode(data.Reader, ch);
                var privilegesHandle = Ixvera.IFace.Userlogin.PrivilegeListMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                var authenticateUserNotAtMachineReturn = Instance.AuthenticateUserNotAtMachineSync(userLoginIdHandle, hostnameHandle, plainTextPasswordHandle, privilegesHandle);

                var size = 0;
                size += AuthenticateUserNotAtMachineResultMarshaller.SizeOf(authenticateUserNotAtMachineReturn);
                toSend = ch.Allocate(size);
                AuthenticateUserNotAtMachineResultMarshaller.Encode(toSend.Writer, authenticateUserNotAtMachineReturn, ch, mBrokers);
                break;
            }

                // No arguments follow the function id, so the request is freed without reading
                // anything more.
                case FunctionID.USERSANDGROUPSSERVER_IS_ANY_USER_ALLOWED_TO_ACCESS_JOB:
            {
                ch.Free(data);

                var isAnyUserAllowedToAccessJobReturn = Instance.IsAnyUserAllowedToAccessJob();

                var size = 0;
                size += BoolMarshaller.SizeOf(isAnyUserAllowedToAccessJobReturn);
                toSend = ch.Allocate(size);
                BoolMarshaller.Encode(toSend.Writer, isAnyUserAllowedToAccessJobReturn, ch);
                break;
            }

                // Reads a logged-in user value, then the job owner as a plain string, and replies
                // with the encoded bool.
                case FunctionID.USERSANDGROUPSSERVER_IS_USER_ALLOWED_TO_ACCESS_JOB:
            {
                var loggedInUserHandle = Ixvera.IFace.Userlogin.LoggedInUserMarshaller.Decode(data.Reader, ch, mBrokers);
                var jobOwnerHandle = StringMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                var isUserAllowedToAccessJobReturn = Instance.IsUserAllowedToAccessJob(loggedInUserHandle, jobOwnerHandle);

                var size = 0;
                size += BoolMarshaller.SizeOf(isUserAllowedToAccessJobReturn);
                toSend = ch.Allocate(size);
                BoolMarshaller.Encode(toSend.Writer, isUserAllowedToAccessJobReturn, ch);
                break;
            }

                // The old and new password strings follow the login id in that order. Both are
                // plain strings, so the decoder cannot tell them apart if the sender swaps them.
                case FunctionID.USERSANDGROUPSSERVER_CHANGE_PASSWORD:
            {
                var userIdHandle = Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Decode(data.Reader, ch, mBrokers);
                var oldPasswordHandle = StringMarshaller.Decode(data.Reader, ch);
                var newPasswordHandle = StringMarshaller.Decode(data.Reader, ch);
                var replyHandlerHandle = ChangePasswordReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.ChangePassword(userIdHandle, oldPasswordHandle, newPasswordHandle, replyHandlerHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // The token returned by Instance is written into the reply. This id is in the
                // LogCall exclusion list.
                case FunctionID.USERSANDGROUPSSERVER_GET_PASSWORD_RESET_TOKEN:
            {
                var userIdHandle = Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                var tokenReturn = Instance.GetPasswordResetToken(userIdHandle);

                var size = 0;
                size += StringMarshaller.SizeOf(tokenReturn);
                toSend = ch.Allocate(size);
                StringMarshaller.Encode(toSend.Writer, tokenReturn, ch);
                break;
            }

                // Reads the login id and the token string, then replies with a bool encoded by
                // BoolMarshaller.
                case FunctionID.USERSANDGROUPSSERVER_IS_PASSWORD_RESET_TOKEN_VALID:
            {
                var userIdHandle = Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Decode(data.Reader, ch, mBrokers);
                var tokenHandle = StringMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                var isPasswordResetTokenValidReturn = Instance.IsPasswordResetTokenValid(userIdHandle, tokenHandle);

                var size = 0;
                size += BoolMarshaller.SizeOf(isPasswordResetTokenValidReturn);
                toSend = ch.Allocate(size);
                BoolMarshaller.Encode(toSend.Writer, isPasswordResetTokenValidReturn, ch);
                break;
            }

                // Same as CHANGE_PASSWORD without the old password. It decodes its handler with
                // ChangePasswordReplyHandlerMarshaller too.
                case FunctionID.USERSANDGROUPSSERVER_RESET_PASSWORD:
            {
                var userIdHandle = Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Decode(data.Reader, ch, mBrokers);
                var newPasswordHandle = StringMarshaller.Decode(data.Reader, ch);
                var replyHandlerHandle = ChangePasswordReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.ResetPassword(userIdHandle, newPasswordHandle, replyHandlerHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // The reply holds the list returned by CheckPasswordComplexity. Its size, even for
                // an empty list, is whatever PasswordComplexityErrorsMarshaller.SizeOf reports.
                case FunctionID.USERSANDGROUPSSERVER_CHECK_PASSWORD_COMPLEXITY:
            {
                var passwordHandle = StringMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                var nonconformanceReasonsReturn = Instance.CheckPasswordComplexity(passwordHandle);

                var size = 0;
                size += PasswordComplexityErrorsMarshaller.SizeOf(nonconformanceReasonsReturn);
                toSend = ch.Allocate(size);
                PasswordComplexityErrorsMarshaller.Encode(toSend.Writer, nonconformanceReasonsReturn, ch, mBrokers);
                break;
            }

                // Decodes a full LocalUser value, not just an id, and returns the principal name
                // as a string reply.
                case FunctionID.USERSANDGROUPSSERVER_GET_USER_PRINCIPAL_NAME:
            {
                var localUserHandle = LocalUserMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                var userPrincipalNameReturn = Instance.GetUserPrincipalName(localUserHandle);

                var size = 0;
                size += StringMarshaller.SizeOf(userPrincipalNameReturn);
                toSend = ch.Allocate(size);
                StringMarshaller.Encode(toSend.Writer, userPrincipalNameReturn, ch);
                break;
            }

                // Unlike the bool replies, the result here is a ValidateNetworkUsernameResult. Its
                // Encode is called without mBrokers.
                case FunctionID.USERSANDGROUPSSERVER_VALIDATE_NETWORK_USERNAME:
            {
                var usernameHandle = StringMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                var validateNetworkUsernameReturn = Instance.ValidateNetworkUsername(usernameHandle);

                var size = 0;
                size += ValidateNetworkUsernameResultMarshaller.SizeOf(validateNetworkUsernameReturn);
                toSend = ch.Allocate(size);
                ValidateNetworkUsernameResultMarshaller.Encode(toSend.Writer, validateNetworkUsernameReturn, ch);
                break;
            }

                // From here the setter cases each decode one or two plain values, call the
                // matching Set method on Instance and reply with zero bytes.
                case FunctionID.USERSANDGROUPSSERVER_SET_AUTHENTICATION_MODE:
            {
                var authenticationModeHandle = AuthenticationModeMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                Instance.SetAuthenticationMode(authenticationModeHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                case FunctionID.USERSANDGROUPSSERVER_SET_USER_SESSION_TIMER_EXPIRATION_ENABLED:
            {
                var isEnabledHandle = BoolMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                Instance.SetUserSessionTimerExpirationEnabled(isEnabledHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // Int settings are passed through as received. No range check happens here, so a
                // zero or negative value reaches Instance unchanged.
                case FunctionID.USERSANDGROUPSSERVER_SET_USER_SESSION_TIMEOUT:
            {
                var valueHandle = IntMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                Instance.SetUserSessionTimeout(valueHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                case FunctionID.USERSANDGROUPSSERVER_SET_DISABLE_USER_AFTER_TOO_MANY_FAILED_PASSWORD_ATTEMPTS:
            {
                var isEnabledHandle = BoolMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                Instance.SetDisableUserAfterTooManyFailedPasswordAttempts(isEnabledHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                case FunctionID.USERSANDGROUPSSERVER_SET_MAX_NOF_FAILED_PASSWORD_ATTEMPTS:
            {
                var valueHandle = IntMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                Instance.SetMaxNofFailedPasswordAttempts(valueHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                case FunctionID.USERSANDGROUPSSERVER_SET_REQUIRE_FULLY_QUALIFIED_JOB_OWNER:
            {
                var isEnabledHandle = BoolMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                Instance.SetRequireFullyQualifiedJobOwner(isEnabledHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                case FunctionID.USERSANDGROUPSSERVER_SET_CHECK_PASSWORD_COMPLEXITY_ENABLED:
            {
                var isEnabledHandle = BoolMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                Instance.SetCheckPasswordComplexityEnabled(isEnabledHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                case FunctionID.USERSANDGROUPSSERVER_SET_PASSWORD_MIN_LENGTH:
            {
                var valueHandle = IntMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                Instance.SetPasswordMinLength(valueHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                case FunctionID.USERSANDGROUPSSERVER_SET_PASSWORD_REQUIRE_MIXED:
            {
                var isRequiredHandle = BoolMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                Instance.SetPasswordRequireMixed(isRequiredHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                case FunctionID.USERSANDGROUPSSERVER_SET_PASSWORD_MIN_DIGITS:
            {
                var valueHandle = IntMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                Instance.SetPasswordMinDigits(valueHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                case FunctionID.USERSANDGROUPSSERVER_SET_PASSWORD_MIN_SPECIAL:
            {
                var valueHandle = IntMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                Instance.SetPasswordMinSpecial(valueHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                case FunctionID.USERSANDGROUPSSERVER_SET_PASSWORD_WARN_AGE_DAYS:
            {
                var valueHandle = IntMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                Instance.SetPasswordWarnAgeDays(valueHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // Two values are read in this order: the enable flag, then the group id.
                case FunctionID.USERSANDGROUPSSERVER_SET_GROUP_FOR_SMART_CARD_USERS_FROM_UNKNOWN_DOMAIN:
            {
                var isEnabledHandle = BoolMarshaller.Decode(data.Reader, ch);
                var groupIdHandle = IntMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                Instance.SetGroupForSmartCardUsersFromUnknownDomain(isEnabledHandle, groupIdHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                case FunctionID.USERSANDGROUPSSERVER_SET_ENABLE_SMART_CARD_PIN_CODE:
            {
                var isEnabledHandle = BoolMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                Instance.SetEnableSmartCardPinCode(isEnabledHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // Eight arguments in this fixed order: user principal name, certificate hash,
                // certificate subject, two bools, the group id int, the password string and the
                // reply handler.
                case FunctionID.USERSANDGROUPSSERVER_TEST_SMART_CARD:
            {
                var userPrincipalNameHandle = StringMarshaller.Decode(data.Reader, ch);
                var certificateHashHandle = StringMarshaller.Decode(data.Reader, ch);
                var certificateSubjectHandle = StringMarshaller.Decode(data.Reader, ch);
                var requirePinCodeHandle = BoolMarshaller.Decode(data.Reader, ch);
                var acceptCardsFromUnknownDomainsHandle = BoolMarshaller.Decode(data.Reader, ch);
                var groupForCardsFromUnknownDomainsHandle = IntMarshaller.Decode(data.Reader, ch);
                var plainTextPasswordHandle = StringMarshaller.Decode(data.Reader, ch);
                var replyHandlerHandle = TestSmartCardReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.TestSmartCard(userPrincipalNameHandle, certificateHashHandle, certificateSubjectHandle, requirePinCodeHandle, acceptCardsFromUnknownDomainsHandle, groupForCardsFromUnknownDomainsHandle, plainTextPasswordHandle, replyHandlerHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                case FunctionID.USERSANDGROUPSSERVER_SET_ENABLE_NFC_CARD_PIN_CODE:
            {
                var isEnabledHandle = BoolMarshaller.Decode(data.Reader, ch);
                ch.Free(data);

                Instance.SetEnableNfcCardPinCode(isEnabledHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // The card id arrives as a formatted string, followed by a
                // TestNfcCardReplyHandler.
                case FunctionID.USERSANDGROUPSSERVER_TEST_NFC_CARD:
            {
                var formattedUidHandle = StringMarshaller.Decode(data.Reader, ch);
                var replyHandlerHandle = TestNfcCardReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.TestNfcCard(formattedUidHandle, replyHandlerHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }

                // The handler is decoded by TestNfcCardPinCodeReplyHandlerMarshaller.Decode. That
                // method gets or creates a proxy when ch.IsServer is true, and otherwise resolves
                // an instance from a stub the connection already holds.
                case FunctionID.USERSANDGROUPSSERVER_TEST_NFC_CARD_PIN_CODE:
            {
                var userIdHandle = Ixvera.IFace.Userlogin.UserLoginIdMarshaller.Decode(data.Reader, ch, mBrokers);
                var pinCodeHandle = StringMarshaller.Decode(data.Reader, ch);
                var replyHandlerHandle = TestNfcCardPinCodeReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);

                Instance.TestNfcCardPinCode(userIdHandle, pinCodeHandle, replyHandlerHandle);

                int size = 0;
                toSend = ch.Allocate(size);
                break;
            }
                // An id with no case is reported through Dus.Fatal with its numeric value, and
                // toSend is left null.
                default:
                    Ixvera.Proglibs.Dus.Dus.Fatal($"Unsupported method: {funcID}");
                    break;
            }

            return toSend;
        }

        /// <summary>
        /// Increments with no lock and no upper bound.
        /// </summary>
        public void IncreaseReferenceCount()
        {
            mReferenceCount++;
        }

        /// <summary>
        /// Subtracts amount and returns the new count. For example, a count of 2 with amount 2
        /// gives 0. Amount 3 gives -1, for which the Assert condition is false, and -1 is still
        /// stored and returned.
        /// </summary>
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;
            Ixvera.Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        /// <summary>
        /// Used only by the REMOVE_REF case. It passes this stub, the amount and the
        /// IUsersAndGroupsServer type to the connection instead of changing mReferenceCount itself.
        /// </summary>
        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IUsersAndGroupsServer));
        }
    }
}
