/*
 * Turns an IUsersAndGroupsNotifications reference into a four-byte stub id and back. On the
 * server, Encode casts the value to IProxy and writes its stub id, and Decode turns a received id
 * into a proxy from the connection. On the client, Encode gets a stub for the local object and
 * writes that stub's id, while Decode finds the stub and asks the broker for its instance.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{
	public static class UsersAndGroupsNotificationsMarshaller
	{
		public static int SizeOf(IUsersAndGroupsNotifications value)
		{
			// The size is fixed at four bytes, matching the single Int32 stub id that Encode
			// writes.
			return 4;
		}

		public static void Encode(BinaryWriter toSend, IUsersAndGroupsNotifications usersAndGroupsNotifications, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			if (ch.IsServer)
			{
				IProxy proxy = usersAndGroupsNotifications as IProxy;
				toSend.Write(proxy.StubId);
			}
			else
			{
				// The broker lambda builds the stub when the connection creates one, and that
				// stub's id is what gets written.
				IStub stub = ch.GetOrCreateStub(usersAndGroupsNotifications, typeof(IUsersAndGroupsNotifications),
									(key, id, handler) =>
										brokers.Aai.MakeUsersAndGroupsNotificationsStub(key, id, handler, brokers, usersAndGroupsNotifications));
				toSend.Write(stub.Id);
			}
		}

		public static IUsersAndGroupsNotifications Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			IUsersAndGroupsNotifications result = null;
			int receivedStubId = data.ReadInt32();
			if (ch.IsServer)
			{
				result = ch.GetOrCreateProxy(receivedStubId,
													  (stubId, handler) => brokers.Aai.MakeUsersAndGroupsNotificationsProxy(stubId, handler, brokers)) as IUsersAndGroupsNotifications;
			}
			else
			{
				IStub notificationIfaceStub = ch.GetStub(receivedStubId);
				result = brokers.Aai.GetUsersAndGroupsNotificationsInstance(notificationIfaceStub);
			}
			return result;
		}
	}
}
