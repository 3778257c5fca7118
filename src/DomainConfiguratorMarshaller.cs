/*
 * Converts an IDomainConfigurator to and from the single Int32 stub id that stands for it on the
 * wire. A client writes the id of the proxy it holds, and turns incoming ids into proxies. A
 * server gets or creates a stub for a local instance, and turns incoming ids back into the
 * instance behind that stub, so both sides handle objects rather than ids.
 */
using Ixvera.Proglibs.Ipc2;

using System.IO;

using Ixvera.IFace.Userlogin;


namespace Ixvera.IFace.Aai
{
    //This file was generated during the last IFcodegen code generation execution
    //WARNING: Any changes made to this file may be overwritten on next execution of IFCodegen
    public static class DomainConfiguratorMarshaller
    {
        public static int SizeOf(IDomainConfigurator value)
        {
            // Fixed at 4 because Encode always writes exactly one Int32, whatever the value is.
            return 4;
        }

        public static void Encode(BinaryWriter toSend, 
                                  IDomainConfigurator domainConfigurator, 
                                  ConnectionHandler ch,
                                  IInterfaceBrokers brokers)
        {
            if (!ch.IsServer)
            {
                // On the client the value must implement IProxy; otherwise the as cast yields null
                // and reading StubId throws.
                IProxy stub = domainConfigurator as IProxy;
                toSend.Write(stub.StubId);
            }
            else
            {
                // The lambda captures domainConfigurator and brokers, so any stub it makes wraps
                // this exact instance.
                IStub stub = ch.GetOrCreateStub(domainConfigurator, typeof(IDomainConfigurator), (key, id, handler) => brokers.Aai.MakeDomainConfiguratorStub(key, id, handler, brokers, domainConfigurator));
                toSend.Write(stub.Id);
            }
        }
       
        public static IDomainConfigurator Decode(BinaryReader data, 
                                                 ConnectionHandler ch,
                                                 IInterfaceBrokers brokers)
        {
            IDomainConfigurator domainConfigurator = null;
            
            int stubId = data.ReadInt32();
            
            if (!ch.IsServer)
            {
                domainConfigurator = ch.GetOrCreateProxy(stubId, (int stubIdToUse, ConnectionHandler handler) =>
                    brokers.Aai.MakeDomainConfiguratorProxy(stubIdToUse, handler, brokers)) as IDomainConfigurator;
            }
            else
            {
                // Reverses the server branch of Encode by looking up the stub by id and asking the
                // broker for its instance.
                IStub stub = ch.GetStub(stubId);
                domainConfigurator = brokers.Aai.GetDomainConfiguratorInstance(stub);
            }
        
            return domainConfigurator;
        }
    }
}
