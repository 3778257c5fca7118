/*
 * Turns an IChangePasswordReplyHandler into a 4-byte id for sending, and turns that id back into a
 * handler on receipt. On the server, a handler is a proxy and is sent as the peer's stub id. On
 * the client, a local handler is registered as a stub through the connection handler and sent as
 * that stub's id. Decode reverses this, so an id the client sent earlier comes back to the client
 * as its own original object.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{
    public static class ChangePasswordReplyHandlerMarshaller
    {
        /// <summary>
        /// Always 4, whatever the handler, because only its int id goes on the wire.
        /// </summary>
        public static int SizeOf(IChangePasswordReplyHandler value)
        {
            return 4;
        }

		public static void Encode(BinaryWriter toSend, IChangePasswordReplyHandler changePasswordReplyHandler, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            /* If server, check if the proxy exists */
            if (ch.IsServer)
            {
                IProxy proxy = changePasswordReplyHandler as IProxy;

                toSend.Write(proxy.StubId);
            }
            /* In the client, check if the stub exists */
            else
            {
                IStub stub = ch.GetOrCreateStub(changePasswordReplyHandler, typeof(IChangePasswordReplyHandler), (key, id, handler) =>
                {
					return brokers.Aai.MakeChangePasswordReplyHandlerStub(key, id, handler, brokers, changePasswordReplyHandler);
                });

                toSend.Write(stub.Id);
            }
        }

        public static IChangePasswordReplyHandler Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
			IChangePasswordReplyHandler obj = null;;
            // The id is read before branching because both sides use the same 4-byte format.
            int stubId = data.ReadInt32();

            if (ch.IsServer)
            {
				obj = ch.GetOrCreateProxy(stubId, (id, handler) =>
                {
					return brokers.Aai.MakeChangePasswordReplyHandlerProxy(id, handler, brokers);
                }) as IChangePasswordReplyHandler;
            }
            else
            {
                IStub stub = ch.GetStub(stubId);
				obj = brokers.Aai.GetChangePasswordReplyHandlerInstance(stub);
            }

            return obj;
        }
    }
}
