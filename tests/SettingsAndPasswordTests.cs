/*
 * Checks the settings and password servers through the connection, using fakes whose answers are
 * computed from the arguments so each result shows what crossed.
 */
using System.Collections.Generic;
using System.Linq;
using Ixvera.IFace.Aai;
using Xunit;

namespace Security.Tests
{
	public class SettingsAndPasswordTests
	{
		[Fact]
		public void SettingsAreSetReadAndListedThroughTheServer()
		{
			// GetSetting echoes each key with its length as value, so Language gives 8 and Font
			// gives 4; GetPossibleValues builds two subkeys from the key and pairs the first with
			// two values and the second with none.
			var service = new Service
			{
				Settings = Recorder.Of<ISettings>((name, args) => name switch
				{
					"GetSetting" => ((List<string>)args[0]).Select(key => new SettingItem { Key = key, Value = key.Length.ToString() }).ToList(),
					"GetPossibleValues" => new PossibleValues
					{
						SubKeys = new List<string> { args[0] + ".Mode", args[0] + ".Level" },
						Values = new List<List<string>> { new List<string> { "On", "Off" }, new List<string>() }
					},
					_ => null
				})
			};
			using (var remote = new Remote(service))
			{
				ISettings settings = remote.Client.GetSettingsServer("panel");
				Assert.Equal(new[] { "panel" }, service.Clients);

				// The empty Timeout value checks that an empty string survives the round trip.
				var items = new List<SettingItem> { new SettingItem { Key = "Language", Value = "en" }, new SettingItem { Key = "Timeout", Value = "" } };
				settings.SetSetting(items);
				Assert.Equal(items, Recorder.Args(service.Settings, "SetSetting")[0]);

				Assert.Equal(new List<SettingItem> { new SettingItem { Key = "Language", Value = "8" }, new SettingItem { Key = "Font", Value = "4" } },
					settings.GetSetting(new List<string> { "Language", "Font" }));

				PossibleValues values = settings.GetPossibleValues("Print");
				Assert.Equal(new[] { "Print.Mode", "Print.Level" }, values.SubKeys);
				Assert.Equal(new[] { new List<string> { "On", "Off" }, new List<string>() }, values.Values);
				// A copy of values must be found in a set holding the original, so the copy needs
				// equal hash and equality.
				Assert.Contains(new PossibleValues(values), new HashSet<PossibleValues> { values });
			}
		}

		[Fact]
		public void PasswordsAreEncryptedDecryptedAndValidatedByTheServer()
		{
			// Encrypt writes the type name, a colon and the reversed text; Decrypt drops the
			// seven-character TwoWay: prefix and reverses back, so secret becomes TwoWay:terces
			// and returns to secret.
			var service = new Service
			{
				PasswordHandler = Recorder.Of<IPasswordHandler>((name, args) => name switch
				{
					"Encrypt" => args[1] + ":" + new string(((string)args[0]).Reverse().ToArray()),
					"Decrypt" => new string(((string)args[0]).Substring(7).Reverse().ToArray()),
					"ValidatePassword" => (string)args[1] == "OneWay:" + new string(((string)args[0]).Reverse().ToArray()),
					"GetEncryptionType" => ((string)args[0]).StartsWith("TwoWay") ? EncryptionType.TwoWay : EncryptionType.OneWay,
					_ => null
				})
			};
			using (var remote = new Remote(service))
			{
				IPasswordHandler handler = remote.Session.GetPasswordHandler();
				Assert.Equal("OneWay:cba", handler.Encrypt("abc", EncryptionType.OneWay));
				string twoWay = handler.Encrypt("secret", EncryptionType.TwoWay);
				Assert.Equal("TwoWay:terces", twoWay);
				Assert.Equal("secret", handler.Decrypt(twoWay));
				Assert.True(handler.ValidatePassword("abc", "OneWay:cba"));
				// abd reversed is dba, which does not match the stored cba.
				Assert.False(handler.ValidatePassword("abd", "OneWay:cba"));
				Assert.Equal(EncryptionType.TwoWay, handler.GetEncryptionType(twoWay));
				Assert.Equal(EncryptionType.OneWay, handler.GetEncryptionType("OneWay:cba"));
			}
		}
	}
}
