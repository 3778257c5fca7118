/*
 * Checks a session opened through the client against the registered service: each of its servers
 * is reached with arguments intact, proxies for one server object are shared and released, and
 * calls fail once the client is disconnected.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Ixvera.IFace.Aai;
using Ixvera.Proglibs.Ipc2;
using Userlogin = Ixvera.IFace.Userlogin;
using Xunit;

namespace Security.Tests
{
	public class SessionTests
	{
		[Fact]
		public void ASessionReachesEachServerOfTheInstance()
		{
			// Each recorder answers with text built from its arguments, so a matching result
			// proves the arguments crossed the connection.
			var service = new Service
			{
				PasswordHandler = Recorder.Of<IPasswordHandler>((name, args) => "plain " + args[0]),
				UsersAndGroupsServer = Recorder.Of<IUsersAndGroupsServer>((name, args) => "nonce for " + ((Userlogin.UserLoginId)args[0]).CustomName),
				ClusterSecurityServer = Recorder.Of<IClusterSecurityServer>((name, args) => "cluster A"),
				EmailAddressServer = Recorder.Of<IEmailAddressServer>((name, args) => Result.ReadError),
				DomainConfigurator = Recorder.Of<IDomainConfigurator>(),
				HotfolderServer = Recorder.Of<IHotfolderServer>()
			};
			using (var remote = new Remote(service))
			{
				IServerSession session = remote.Client.RegisterClient("operator panel");
				Assert.Equal(new[] { "operator panel" }, service.Clients);

				Assert.Equal("plain secret", session.GetPasswordHandler().Decrypt("secret"));
				Assert.Equal("nonce for anna", session.GetUsersAndGroupsServer().CreateNonce(new Userlogin.UserLoginId { Name = Userlogin.UserName.Custom, CustomName = "anna" }));
				Assert.Equal("cluster A", session.GetClusterSecurityServer().GetName());
				Assert.Equal(Result.ReadError, session.GetEmailAddressServer().ImportEmailAddresses("/tmp/addresses.csv"));
				var domainObserver = Recorder.Of<IDomainNotifications>();
				session.GetDomainConfigurator().Subscribe("operator panel", domainObserver);
				// For void calls the only evidence is that exactly one call reached the recorder.
				Assert.Equal("Subscribe", Assert.Single(Recorder.Calls(service.DomainConfigurator)).Name);
				session.GetHotfolderServer().Unsubscribe(Recorder.Of<IHotfolderNotifications>());
				Assert.Equal("Unsubscribe", Assert.Single(Recorder.Calls(service.HotfolderServer)).Name);

				session.Unregister();
				Assert.Equal(1, service.Unregistered);
			}
			// Once Dispose has disconnected and unregistered the server, a new connection attempt
			// fails with a socket error.
			Assert.Throws<SocketException>(() => AAServiceConnector.Connect());
		}

		[Fact]
		public void ReleasingAProxyGivesAllItsReferencesBack()
		{
			using (var remote = new Remote(new Service()))
			{
				// Session calls RegisterClient each time it is read, so these are two separate
				// calls that both return the one Service.
				var first = (IProxy)remote.Session;
				var second = (IProxy)remote.Session;
				// The same server object handed out twice is one stub and one proxy holding two
				// references.
				Assert.Same(first, second);
				first.ReleaseReferences();
				var third = (IProxy)remote.Session;
				// After release the next hand-out gets a new stub id.
				Assert.NotEqual(first.StubId, third.StubId);
				third.ReleaseReferences();
			}
		}

		[Fact]
		public void CallsAfterDisconnectFail()
		{
			using (var remote = new Remote(new Service()))
			{
				IServerSession session = remote.Session;
				AAServiceConnector.Disconnect(remote.Client);
				// Both a proxy obtained earlier and the client itself refuse calls after
				// disconnect.
				Assert.Throws<InvalidOperationException>(() => session.GetClusterSecurityServer());
				Assert.Throws<InvalidOperationException>(() => remote.Client.RegisterClient("late"));
			}
		}
	}
}
