/*
 * Converts ISettings references to and from a 4-byte id. The client side writes its proxy's stub
 * id and wraps received ids in proxies. The server side registers the object as a stub and maps
 * incoming ids back to its instance.
 */
using System.IO;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{	
	public static class SettingsMarshaller
	{
		public static int SizeOf(ISettings value)
		{
			return 4;
		}

		public static void Encode(BinaryWriter toSend, ISettings settings, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			if (!ch.IsServer)
			{
				IProxy settingsProxy = settings as IProxy;
				toSend.Write(settingsProxy.StubId);
				return;
			}
			// The object itself is passed as the key, and the factory builds a settings stub only
			// when the handler asks for one.
			IStub settingsStub = ch.GetOrCreateStub(settings, typeof(ISettings), (key, id, handler) => 
						brokers.Aai.MakeSettingsStub(key, id, handler, brokers, settings));
			toSend.Write(settingsStub.Id);
		}

		public static ISettings Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			ISettings settingsResult = null;
			int settingsId = data.ReadInt32();
			if (!ch.IsServer)
			{
				settingsResult =
									ch.GetOrCreateProxy(settingsId, (stubId, handler) => brokers.Aai.MakeSettingsProxy(stubId, handler, brokers)) as ISettings;
				return settingsResult;
			}
			IStub settingsStub = ch.GetStub(settingsId);
			settingsResult = brokers.Aai.GetSettingsInstance(settingsStub);
			return settingsResult;
		}
	}
}
