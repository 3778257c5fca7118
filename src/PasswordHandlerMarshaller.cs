/*
 * Turns an IPasswordHandler reference into one int id and back. A client sends the stub id its
 * proxy carries and turns received ids into proxies. A server wraps outgoing instances in stubs
 * and maps received ids back to their instances.
 */
using System.IO;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;


namespace Ixvera.IFace.Aai
{
    public static class PasswordHandlerMarshaller
    {
        /// <summary>
        /// Size is fixed at one int because only the id is encoded.
        /// </summary>
        public static int SizeOf(IPasswordHandler value) { return sizeof(int); }

        public static void Encode(BinaryWriter toSend, IPasswordHandler passwordHandler, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            if (!ch.IsServer)
            {
                var proxy = passwordHandler as IProxy;
                toSend.Write(proxy.StubId);
            }
            else
            {
                // Reuses the stub already bound to this object, or builds one through the broker.
                var stub = ch.GetOrCreateStub(passwordHandler, typeof(IPasswordHandler), (key, id, handler) => brokers.Aai.MakePasswordHandlerStub(key, id, handler, brokers, passwordHandler));
                toSend.Write(stub.Id);
            }
        }

        public static IPasswordHandler Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IPasswordHandler retVal = null;

            int id = data.ReadInt32();

            if (!ch.IsServer)
            {
                // The factory runs only when no proxy for this id is held yet.
                retVal = ch.GetOrCreateProxy(id, (stubId, handler) => brokers.Aai.MakePasswordHandlerProxy(stubId, handler, brokers)) as IPasswordHandler;
            }
            else
            {
                var stub = ch.GetStub(id);
                retVal = brokers.Aai.GetPasswordHandlerInstance(stub);
            }

            return retVal;
        }

    } // class PasswordHandlerMarshaller
} // namespace
