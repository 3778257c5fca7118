/*
 * Connects the AAI service interface to an IPC layer. InterfaceBroker builds the client-side proxy
 * and server-side stub objects for each remote interface type, and InterfaceBrokers holds one
 * broker per interface family. AAServiceConnector either registers a local IAAService
 * implementation with a stub factory, or connects a client by sending a connect request and
 * decoding the reply into a proxy. AAServiceMarshaller turns an IAAService reference into a 4-byte
 * id and back, choosing proxy or stub handling from the connection handler's IsServer flag. Every
 * static connector method goes through one shared connector instance.
 */
using System;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;
namespace Ixvera.IFace.Aai
{
/// <summary>
/// Offers three virtual members per remote interface: a Make...Proxy that builds the calling-side
/// object from an id and a connection, a Make...Stub that wraps a local implementation so it can be
/// reached by id, and a Get...Instance that unwraps a stub back to that implementation. Because all
/// of them are virtual, a subclass can override any one factory and pass itself in through the
/// brokers object that every proxy and stub receives.
/// </summary>
public class InterfaceBroker
{
	/// <summary>
	/// Called by AAServiceMarshaller.Decode on the client side through the factory delegate given
	/// to GetOrCreateProxy. The id is the stub id read from the wire.
	/// </summary>
	public virtual IProxy MakeAAServiceProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new AAServiceProxy(id, ch, brokers);
	}
	/// <summary>
	/// Called both by the registration delegate in AAServiceConnector and by
	/// AAServiceMarshaller.Encode on the server side. The key and id come from the connection
	/// handler that creates the stub.
	/// </summary>
	public virtual IStub MakeAAServiceStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IAAService instance)
	{
		return new AAServiceStub(key, id, ch, brokers, instance);
	}
	/// <summary>
	/// Uses an `as` cast, so a stub of any other type gives null and the Instance access throws
	/// NullReferenceException. Callers must pass a stub made by MakeAAServiceStub.
	/// </summary>
	public virtual IAAService GetAAServiceInstance(IStub stub)
	{
		return (stub as AAServiceStub).Instance;
	}
	public virtual IProxy MakeServerSessionProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new ServerSessionProxy(id, ch, brokers);
	}
	public virtual IStub MakeServerSessionStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IServerSession instance)
	{
		return new ServerSessionStub(key, id, ch, brokers, instance);
	}
	public virtual IServerSession GetServerSessionInstance(IStub stub)
	{
		return (stub as ServerSessionStub).Instance;
	}
	public virtual IProxy MakeSettingsProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new SettingsProxy(id, ch, brokers);
	}
	public virtual IStub MakeSettingsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ISettings instance)
	{
		return new SettingsStub(key, id, ch, brokers, instance);
	}
	public virtual ISettings GetSettingsInstance(IStub stub)
	{
		return (stub as SettingsStub).Instance;
	}
	public virtual IProxy MakePasswordHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new PasswordHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakePasswordHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IPasswordHandler instance)
	{
		return new PasswordHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual IPasswordHandler GetPasswordHandlerInstance(IStub stub)
	{
		return (stub as PasswordHandlerStub).Instance;
	}
	public virtual IProxy MakeClusterSecurityServerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new ClusterSecurityServerProxy(id, ch, brokers);
	}
	public virtual IStub MakeClusterSecurityServerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IClusterSecurityServer instance)
	{
		return new ClusterSecurityServerStub(key, id, ch, brokers, instance);
	}
	public virtual IClusterSecurityServer GetClusterSecurityServerInstance(IStub stub)
	{
		return (stub as ClusterSecurityServerStub).Instance;
	}
	public virtual IProxy MakeEmailAddressServerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new EmailAddressServerProxy(id, ch, brokers);
	}
	public virtual IStub MakeEmailAddressServerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IEmailAddressServer instance)
	{
		return new EmailAddressServerStub(key, id, ch, brokers, instance);
	}
	public virtual IEmailAddressServer GetEmailAddressServerInstance(IStub stub)
	{
		return (stub as EmailAddressServerStub).Instance;
	}
	public virtual IProxy MakeGetEmailAddressesReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new GetEmailAddressesReplyHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakeGetEmailAddressesReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IGetEmailAddressesReplyHandler instance)
	{
		return new GetEmailAddressesReplyHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual IGetEmailAddressesReplyHandler GetGetEmailAddressesReplyHandlerInstance(IStub stub)
	{
		return (stub as GetEmailAddressesReplyHandlerStub).Instance;
	}
	public virtual IProxy MakeUsersAndGroupsServerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new UsersAndGroupsServerProxy(id, ch, brokers);
	}
	public virtual IStub MakeUsersAndGroupsServerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IUsersAndGroupsServer instance)
	{
		return new UsersAndGroupsServerStub(key, id, ch, brokers, instance);
	}
	public virtual IUsersAndGroupsServer GetUsersAndGroupsServerInstance(IStub stub)
	{
		return (stub as UsersAndGroupsServerStub).Instance;
	}
	public virtual IProxy MakeTestNfcCardPinCodeReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new TestNfcCardPinCodeReplyHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakeTestNfcCardPinCodeReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ITestNfcCardPinCodeReplyHandler instance)
	{
		return new TestNfcCardPinCodeReplyHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual ITestNfcCardPinCodeReplyHandler GetTestNfcCardPinCodeReplyHandlerInstance(IStub stub)
	{
		return (stub as TestNfcCardPinCodeReplyHandlerStub).Instance;
	}
	public virtual IProxy MakeTestSmartCardReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new TestSmartCardReplyHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakeTestSmartCardReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ITestSmartCardReplyHandler instance)
	{
		return new TestSmartCardReplyHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual ITestSmartCardReplyHandler GetTestSmartCardReplyHandlerInstance(IStub stub)
	{
		return (stub as TestSmartCardReplyHandlerStub).Instance;
	}
	public virtual IProxy MakeTestNfcCardReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new TestNfcCardReplyHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakeTestNfcCardReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ITestNfcCardReplyHandler instance)
	{
		return new TestNfcCardReplyHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual ITestNfcCardReplyHandler GetTestNfcCardReplyHandlerInstance(IStub stub)
	{
		return (stub as TestNfcCardReplyHandlerStub).Instance;
	}
	public virtual IProxy MakeChangePasswordReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new ChangePasswordReplyHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakeChangePasswordReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IChangePasswordReplyHandler instance)
	{
		return new ChangePasswordReplyHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual IChangePasswordReplyHandler GetChangePasswordReplyHandlerInstance(IStub stub)
	{
		return (stub as ChangePasswordReplyHandlerStub).Instance;
	}
	public virtual IProxy MakeUsersAndGroupsNotificationsProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new UsersAndGroupsNotificationsProxy(id, ch, brokers);
	}
	public virtual IStub MakeUsersAndGroupsNotificationsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IUsersAndGroupsNotifications instance)
	{
		return new UsersAndGroupsNotificationsStub(key, id, ch, brokers, instance);
	}
	public virtual IUsersAndGroupsNotifications GetUsersAndGroupsNotificationsInstance(IStub stub)
	{
		return (stub as UsersAndGroupsNotificationsStub).Instance;
	}
	public virtual IProxy MakeEditGroupMembershipReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new EditGroupMembershipReplyHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakeEditGroupMembershipReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IEditGroupMembershipReplyHandler instance)
	{
		return new EditGroupMembershipReplyHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual IEditGroupMembershipReplyHandler GetEditGroupMembershipReplyHandlerInstance(IStub stub)
	{
		return (stub as EditGroupMembershipReplyHandlerStub).Instance;
	}
	public virtual IProxy MakeEditUserReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new EditUserReplyHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakeEditUserReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IEditUserReplyHandler instance)
	{
		return new EditUserReplyHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual IEditUserReplyHandler GetEditUserReplyHandlerInstance(IStub stub)
	{
		return (stub as EditUserReplyHandlerStub).Instance;
	}
	public virtual IProxy MakeEditGroupReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new EditGroupReplyHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakeEditGroupReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IEditGroupReplyHandler instance)
	{
		return new EditGroupReplyHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual IEditGroupReplyHandler GetEditGroupReplyHandlerInstance(IStub stub)
	{
		return (stub as EditGroupReplyHandlerStub).Instance;
	}
	/// <summary>
	/// The ReplyHandler trio follows the same proxy, stub and instance pattern as the specific
	/// reply handlers around it, with the same `as`-cast rule in its Get method.
	/// </summary>
	public virtual IProxy MakeReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new ReplyHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakeReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IReplyHandler instance)
	{
		return new ReplyHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual IReplyHandler GetReplyHandlerInstance(IStub stub)
	{
		return (stub as ReplyHandlerStub).Instance;
	}
	public virtual IProxy MakeExternalUserReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new ExternalUserReplyHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakeExternalUserReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IExternalUserReplyHandler instance)
	{
		return new ExternalUserReplyHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual IExternalUserReplyHandler GetExternalUserReplyHandlerInstance(IStub stub)
	{
		return (stub as ExternalUserReplyHandlerStub).Instance;
	}
	public virtual IProxy MakeAuthenticationReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new AuthenticationReplyHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakeAuthenticationReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IAuthenticationReplyHandler instance)
	{
		return new AuthenticationReplyHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual IAuthenticationReplyHandler GetAuthenticationReplyHandlerInstance(IStub stub)
	{
		return (stub as AuthenticationReplyHandlerStub).Instance;
	}
	public virtual IProxy MakeDomainConfiguratorProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new DomainConfiguratorProxy(id, ch, brokers);
	}
	public virtual IStub MakeDomainConfiguratorStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IDomainConfigurator instance)
	{
		return new DomainConfiguratorStub(key, id, ch, brokers, instance);
	}
	public virtual IDomainConfigurator GetDomainConfiguratorInstance(IStub stub)
	{
		return (stub as DomainConfiguratorStub).Instance;
	}
	public virtual IProxy MakeDomainNotificationsProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new DomainNotificationsProxy(id, ch, brokers);
	}
	public virtual IStub MakeDomainNotificationsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IDomainNotifications instance)
	{
		return new DomainNotificationsStub(key, id, ch, brokers, instance);
	}
	public virtual IDomainNotifications GetDomainNotificationsInstance(IStub stub)
	{
		return (stub as DomainNotificationsStub).Instance;
	}
	public virtual IProxy MakeGetDomainControllersReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new GetDomainControllersReplyHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakeGetDomainControllersReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IGetDomainControllersReplyHandler instance)
	{
		return new GetDomainControllersReplyHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual IGetDomainControllersReplyHandler GetGetDomainControllersReplyHandlerInstance(IStub stub)
	{
		return (stub as GetDomainControllersReplyHandlerStub).Instance;
	}
	public virtual IProxy MakeEditDomainReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new EditDomainReplyHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakeEditDomainReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IEditDomainReplyHandler instance)
	{
		return new EditDomainReplyHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual IEditDomainReplyHandler GetEditDomainReplyHandlerInstance(IStub stub)
	{
		return (stub as EditDomainReplyHandlerStub).Instance;
	}
	public virtual IProxy MakeTestDomainReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new TestDomainReplyHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakeTestDomainReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ITestDomainReplyHandler instance)
	{
		return new TestDomainReplyHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual ITestDomainReplyHandler GetTestDomainReplyHandlerInstance(IStub stub)
	{
		return (stub as TestDomainReplyHandlerStub).Instance;
	}
	public virtual IProxy MakeAuthenticateUserReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new AuthenticateUserReplyHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakeAuthenticateUserReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IAuthenticateUserReplyHandler instance)
	{
		return new AuthenticateUserReplyHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual IAuthenticateUserReplyHandler GetAuthenticateUserReplyHandlerInstance(IStub stub)
	{
		return (stub as AuthenticateUserReplyHandlerStub).Instance;
	}
	public virtual IProxy MakeGetDomainGroupsReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new GetDomainGroupsReplyHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakeGetDomainGroupsReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IGetDomainGroupsReplyHandler instance)
	{
		return new GetDomainGroupsReplyHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual IGetDomainGroupsReplyHandler GetGetDomainGroupsReplyHandlerInstance(IStub stub)
	{
		return (stub as GetDomainGroupsReplyHandlerStub).Instance;
	}
	public virtual IProxy MakeHotfolderReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new HotfolderReplyHandlerProxy(id, ch, brokers);
	}
	public virtual IStub MakeHotfolderReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IHotfolderReplyHandler instance)
	{
		return new HotfolderReplyHandlerStub(key, id, ch, brokers, instance);
	}
	public virtual IHotfolderReplyHandler GetHotfolderReplyHandlerInstance(IStub stub)
	{
		return (stub as HotfolderReplyHandlerStub).Instance;
	}
	public virtual IProxy MakeHotfolderNotificationsProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new HotfolderNotificationsProxy(id, ch, brokers);
	}
	public virtual IStub MakeHotfolderNotificationsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IHotfolderNotifications instance)
	{
		return new HotfolderNotificationsStub(key, id, ch, brokers, instance);
	}
	public virtual IHotfolderNotifications GetHotfolderNotificationsInstance(IStub stub)
	{
		return (stub as HotfolderNotificationsStub).Instance;
	}
	/// <summary>
	/// The HotfolderServer trio is the last group. Each group pairs with one interface, so adding
	/// an interface means adding all three members together, keeping the same parameter order.
	/// </summary>
	public virtual IProxy MakeHotfolderServerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		return new HotfolderServerProxy(id, ch, brokers);
	}
	public virtual IStub MakeHotfolderServerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IHotfolderServer instance)
	{
		return new HotfolderServerStub(key, id, ch, brokers, instance);
	}
	public virtual IHotfolderServer GetHotfolderServerInstance(IStub stub)
	{
		return (stub as HotfolderServerStub).Instance;
	}
}
}


namespace Ixvera.IFace.Aai
{
/// <summary>
/// Brokers object passed to every proxy, stub and marshaller call in this namespace. It satisfies
/// the AAI, userlogin and datetime broker interfaces, so one instance can serve all three
/// interfaces listed as dependencies in AAServiceConnector.
/// </summary>
public class InterfaceBrokers : IInterfaceBrokers, Ixvera.IFace.Userlogin.IInterfaceBrokers, Ixvera.IFace.Datetime.IInterfaceBrokers
{
	public InterfaceBrokers()
	{
		// Both brokers are created once here. Every proxy and stub that receives this object
		// shares the same broker instances.
		Datetime = new Ixvera.IFace.Datetime.InterfaceBroker();
		Aai = new InterfaceBroker();
	}
	/// <summary>
	/// The properties are get-only, so they can be assigned only in the constructor. To swap a
	/// broker implementation, a subclass of InterfaceBrokers or another IInterfaceBrokers
	/// implementation is needed.
	/// </summary>
	public Ixvera.IFace.Datetime.InterfaceBroker Datetime { get; }
	public InterfaceBroker Aai { get; }
}
}


namespace Ixvera.IFace.Aai
{
/// <summary>
/// Static front end over the Ipc2 Connector for the AAI interface. Servers call RegisterServer once
/// with their implementation, and clients call Connect to get an IAAService proxy. All calls share
/// the one connector held in sInstance.
/// </summary>
public class AAServiceConnector : Ixvera.Proglibs.Ipc2.Connector
{
	/// <summary>
	/// Compared against the version string the server appends to its connect reply in
	/// ConnectUsingBrokers.
	/// </summary>
	private const string CLIENT_VERSION = "10.0.0";
	/// <summary>
	/// The convenience overloads default allowRemote to false and create a fresh InterfaceBrokers.
	/// All of them end in the four-argument RegisterServerUsingBrokers.
	/// </summary>
	public static void RegisterServer(IAAService instance)
	{
		RegisterServerUsingBrokers(instance, allowRemote: false, brokers: new InterfaceBrokers());
	}
	public static void RegisterServer(IAAService instance, bool allowRemote)
	{
		RegisterServerUsingBrokers(instance, allowRemote, brokers: new InterfaceBrokers());
	}
	public static void RegisterServerUsingBrokers(IAAService instance, IInterfaceBrokers brokers)
	{
		RegisterServerUsingBrokers(instance, false, brokers);
	}
	/// <summary>
	/// Sets the protocol checksum on the shared connector before registering, so the checksum is in
	/// place when registration runs. The service is registered under the name "AAI", the same name
	/// ConnectUsingBrokers passes to ConnectImpl. Stubs are produced by the factory below.
	/// </summary>
	public static void RegisterServerUsingBrokers(IAAService instance, bool allowRemote, IInterfaceBrokers brokers)
	{
		sInstance.SetProtocolChksum("0B9B570349AF0344C2F85EB8328433C4");
		// The names aai, userlogin and datetime appear in this order both here and in
		// ConnectUsingBrokers. Keep the two lists in step when editing either.
		List<string> dependingInterfaceNames = new List<string>();
		dependingInterfaceNames.Add("aai");
		dependingInterfaceNames.Add("userlogin");
		dependingInterfaceNames.Add("datetime");
		{
			// The lambda captures instance and brokers, so every stub the connector creates
			// through it wraps this same registered implementation and uses the caller's brokers.
			Func<object, int, ConnectionHandler, IStub> stub_func = (object key, int id, ConnectionHandler ch) =>
			{
				return brokers.Aai.MakeAAServiceStub(key, id, ch, brokers, instance);
			};
			sInstance.RegisterServerImpl("AAI", allowRemote, typeof(IAAService), instance, stub_func, dependingInterfaceNames);
		}
	}
	/// <summary>
	/// Takes no arguments and acts on the shared connector, so it undoes whatever registration was
	/// made through the RegisterServer overloads.
	/// </summary>
	public static void UnregisterServer()
	{
		sInstance.UnregisterServerImpl();
	}
	/// <summary>
	/// Passes a null host and a fresh InterfaceBrokers. How a null host is resolved is left to
	/// ConnectImpl.
	/// </summary>
	public static IAAService Connect()
	{
		return ConnectUsingBrokers(host: null, brokers: new InterfaceBrokers());
	}
	public static IAAService Connect(string host)
	{
		return ConnectUsingBrokers(host, brokers: new InterfaceBrokers());
	}
	public static IAAService ConnectUsingBrokers(IInterfaceBrokers brokers)
	{
		return ConnectUsingBrokers(null, brokers);
	}
	/// <summary>
	/// Opens a connection named "AAI", sends a connect request, and builds the returned proxy from
	/// the reply. The request is an int 0, a byte 0 and the function id. That is 4 + 1 + 4 = 9
	/// bytes, which matches the Allocate(9) size.
	/// </summary>
	public static IAAService ConnectUsingBrokers(string host, IInterfaceBrokers brokers)
	{
		List<string> dependingInterfaceNames = new List<string>();
		dependingInterfaceNames.Add("aai");
		dependingInterfaceNames.Add("userlogin");
		dependingInterfaceNames.Add("datetime");
		var ch = sInstance.ConnectImpl("AAI", host, dependingInterfaceNames);
		ByteStream toSend = ch.Allocate(9);
		IntMarshaller.Encode(toSend.Writer, 0, ch);
		ByteMarshaller.Encode(toSend.Writer, (byte)0, ch);
		IntMarshaller.Encode(toSend.Writer, (int)FunctionID.AASERVICE__CONNECT, ch);
		// With expectReply true, the call returns the reply stream. Its reads below must follow
		// the order in which the server wrote the values.
		ByteStream rcved = ch.Send(toSend, /*expectReply=*/true);
		// The reply holds a 4-byte stub id first, which Decode turns into a proxy on this client
		// connection, and then the server's version string.
		var retVal = AAServiceMarshaller.Decode(rcved.Reader, ch, brokers);
		var serverVersion = StringMarshaller.Decode(rcved.Reader, ch);
		// The reply buffer is freed only after both values have been read from it.
		ch.Free(rcved);
		// Checks the version after the proxy has already been decoded. For example, a server
		// sending "10.0.0" passes this check, and any other string fails it.
		Dus.Assert(serverVersion == CLIENT_VERSION, "Server version differs from client version (" + serverVersion + " != " + CLIENT_VERSION + ")", "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\IAAService.cs", 107, "ConnectUsingBrokers");
		return retVal;
	}
	/// <summary>
	/// The argument must be a proxy returned by Connect. Anything that is not an AAServiceProxy
	/// makes the `as` cast yield null, and the GetConnectionHandler call then throws
	/// NullReferenceException.
	/// </summary>
	public static void Disconnect(IAAService connectorProxy)
	{
		sInstance.DisconnectImpl((connectorProxy as AAServiceProxy).GetConnectionHandler());
	}
	public AAServiceConnector()
	{
	}
	/// <summary>
	/// The single connector that every static method here works on. It is created by the static
	/// field initializer before the class's first use.
	/// </summary>
	private static AAServiceConnector sInstance = new AAServiceConnector();
}
}


namespace Ixvera.IFace.Aai
{
    /// <summary>
    /// Writes and reads IAAService references as a 4-byte id. The direction depends on which side
    /// of the connection is running: a client sends the id of a remote stub, and a server sends the
    /// id of a stub it creates for a local object.
    /// </summary>
    public static class AAServiceMarshaller
    {
		/// <summary>
		/// Returns 4 for any value, matching the single Int32 that Encode writes and Decode reads.
		/// </summary>
		public static int SizeOf(IAAService value)
		{
			return 4;
		}

		/// <summary>
		/// On a client the value must implement IProxy. If it does not, the `as` cast yields null
		/// and reading StubId throws NullReferenceException.
		/// </summary>
		public static void Encode(System.IO.BinaryWriter toSend, IAAService aAService, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			if (!ch.IsServer) {
				// Client to server
				IProxy proxy = aAService as IProxy;
				toSend.Write(proxy.StubId);
			} else {
				// Server to client
				IStub newStub = ch.GetOrCreateStub(aAService, typeof(IAAService), delegate(object key, int id, ConnectionHandler handler)
				{
                    return brokers.Aai.MakeAAServiceStub(key, id, handler, brokers, aAService);
				});
				// Only the stub's id crosses the wire. The client turns it back into a proxy in
				// Decode.
				toSend.Write(newStub.Id);
			}
		}

		/// <summary>
		/// Mirrors Encode: it reads the same Int32 and maps it to an object depending on
		/// ch.IsServer. It returns null only if the branch taken produces null.
		/// </summary>
		public static IAAService Decode(System.IO.BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			IAAService aAService = null;
			int stubId = data.ReadInt32();
			if (!ch.IsServer) {
			// Server to client
				aAService = ch.GetOrCreateProxy(stubId, delegate(int stubId2, ConnectionHandler handler2)
				{
                    return brokers.Aai.MakeAAServiceProxy(stubId2, handler2, brokers);
				}) as IAAService;

			} else {
			// Client to server
				 var stub = ch.GetStub(stubId);
                 aAService = (brokers.Aai.GetAAServiceInstance(stub));
			}
			return aAService;
		}
    }
}
