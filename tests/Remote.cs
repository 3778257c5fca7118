using System;
using System.Collections.Generic;
using System.Reflection;
using Ixvera.IFace.Aai;
using Xunit;

// Every test registers the one server the connector holds, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
	/// <summary>
	/// A server registered with AAServiceConnector and a client connected to it over the
	/// transport; Dispose disconnects and unregisters.
	/// </summary>
	sealed class Remote : IDisposable
	{
		public Remote(IAAService server)
		{
			AAServiceConnector.RegisterServer(server);
			Client = AAServiceConnector.Connect();
		}

		public IAAService Client { get; }

		/// <summary>
		/// A session opened on the client with RegisterClient.
		/// </summary>
		public IServerSession Session => Client.RegisterClient("test client");

		public void Dispose()
		{
			AAServiceConnector.Disconnect(Client);
			AAServiceConnector.UnregisterServer();
		}
	}

	/// <summary>
	/// The server's IAAService: every client gets the one Session, whose servers the test sets.
	/// </summary>
	class Service : IAAService, IServerSession
	{
		public readonly List<string> Clients = new List<string>();
		public int Unregistered;
		public ISettings Settings = null;
		public IPasswordHandler PasswordHandler;
		public IUsersAndGroupsServer UsersAndGroupsServer;
		public IClusterSecurityServer ClusterSecurityServer;
		public IEmailAddressServer EmailAddressServer;
		public IDomainConfigurator DomainConfigurator;
		public IHotfolderServer HotfolderServer;

		public IServerSession RegisterClient(string name) { Clients.Add(name); return this; }
		public ISettings GetSettingsServer(string name) { Clients.Add(name); return Settings; }
		public void Unregister() { Unregistered++; }
		public IPasswordHandler GetPasswordHandler() { return PasswordHandler; }
		public IUsersAndGroupsServer GetUsersAndGroupsServer() { return UsersAndGroupsServer; }
		public IClusterSecurityServer GetClusterSecurityServer() { return ClusterSecurityServer; }
		public IEmailAddressServer GetEmailAddressServer() { return EmailAddressServer; }
		public IDomainConfigurator GetDomainConfigurator() { return DomainConfigurator; }
		public IHotfolderServer GetHotfolderServer() { return HotfolderServer; }
	}

	/// <summary>
	/// Implements any interface: records each call with its arguments and answers with what
	/// the test's function computes from them (the return type's default without one).
	/// </summary>
	public class Recorder : DispatchProxy
	{
		private readonly List<(string Name, object[] Args)> mCalls = new List<(string, object[])>();
		private Func<string, object[], object> mAnswer;

		public static T Of<T>(Func<string, object[], object> answer = null)
		{
			T instance = Create<T, Recorder>();
			((Recorder)(object)instance).mAnswer = answer;
			return instance;
		}

		/// <summary>
		/// The calls made on instance so far, in order.
		/// </summary>
		public static List<(string Name, object[] Args)> Calls(object instance)
		{
			var recorder = (Recorder)instance;
			lock (recorder.mCalls)
			{
				return new List<(string, object[])>(recorder.mCalls);
			}
		}

		/// <summary>
		/// The arguments of the one call named name.
		/// </summary>
		public static object[] Args(object instance, string name)
		{
			return Assert.Single(Calls(instance), call => call.Name == name).Args;
		}

		protected override object Invoke(MethodInfo method, object[] args)
		{
			lock (mCalls)
			{
				mCalls.Add((method.Name, args));
			}
			object answer = mAnswer?.Invoke(method.Name, args);
			if (answer == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void))
			{
				answer = Activator.CreateInstance(method.ReturnType);
			}
			return answer;
		}
	}
}
