/*
 * Checks that empty lists pass through settings, email and hotfolder calls in both directions as
 * empty lists, and that each list decoder refuses a negative element count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ixvera.IFace.Aai;
using Xunit;

namespace Security.Tests
{
	public class ListTests
	{
		[Fact]
		public void EmptyListsCrossTheConnectionAsEmptyLists()
		{
			// Settings answers GetSetting with an empty list and every other call with a default
			// PossibleValues, whose lists the test expects to arrive empty rather than null.
			var service = new Service
			{
				Settings = Recorder.Of<ISettings>((name, args) => name == "GetSetting" ? new List<SettingItem>() : new PossibleValues()),
				EmailAddressServer = Recorder.Of<IEmailAddressServer>((name, args) =>
				{
					if (name == "GetEmailAddresses")
						((IGetEmailAddressesReplyHandler)args[2]).Succeeded(new List<EmailRecipient>());
					return null;
				}),
				HotfolderServer = Recorder.Of<IHotfolderServer>()
			};
			using (var remote = new Remote(service))
			{
				ISettings settings = remote.Client.GetSettingsServer("panel");
				Assert.Empty(settings.GetSetting(new List<string>()));
				Assert.Empty((List<string>)Recorder.Args(service.Settings, "GetSetting")[0]);
				settings.SetSetting(new List<SettingItem>());
				Assert.Empty((List<SettingItem>)Recorder.Args(service.Settings, "SetSetting")[0]);
				PossibleValues values = settings.GetPossibleValues("none");
				Assert.Empty(values.SubKeys);
				Assert.Empty(values.Values);

				IServerSession session = remote.Session;
				session.GetEmailAddressServer().AddEmailAddresses(new List<EmailRecipient>());
				Assert.Empty((List<EmailRecipient>)Recorder.Args(service.EmailAddressServer, "AddEmailAddresses")[0]);
				var handler = Recorder.Of<IGetEmailAddressesReplyHandler>();
				session.GetEmailAddressServer().GetEmailAddresses("nobody", false, handler);
				// The reply handler's single Succeeded call must carry an empty list, not a
				// missing one.
				Assert.Empty((List<EmailRecipient>)Recorder.Args(handler, "Succeeded")[0]);

				session.GetHotfolderServer().DeleteHotfolders(new List<int>(), Recorder.Of<IHotfolderReplyHandler>());
				Assert.Empty((List<int>)Recorder.Args(service.HotfolderServer, "DeleteHotfolders")[0]);
			}
		}

		[Fact]
		public void ANegativeListCountIsRejected()
		{
			// Each decoder gets the same input: a four-byte count of -1 and nothing after it.
			var decoders = new List<Action<BinaryReader>>
			{
				data => SettingKeysMarshaller.Decode(data, null, null),
				data => SettingItemsMarshaller.Decode(data, null, null),
				data => SettingValuesMarshaller.Decode(data, null, null),
				data => SettingValuesListMarshaller.Decode(data, null, null),
				data => EmailRecipientListMarshaller.Decode(data, null, null),
				data => IntegerListMarshaller.Decode(data, null, null),
				data => IdListMarshaller.Decode(data, null, null),
				data => StringListMarshaller.Decode(data, null, null),
			};
			foreach (var decode in decoders)
			{
				// A fresh reader per decoder, because decoding consumes the stream; all four bytes
				// of -1 are set, so the count reads back as -1.
				var data = new BinaryReader(new MemoryStream(BitConverter.GetBytes(-1)));
				// InvalidDataException is expected from the count alone, since no element bytes
				// follow it.
				Assert.Throws<InvalidDataException>(() => decode(data));
			}
		}
	}
}
