// Registers an AAI server whose settings live in a dictionary, connects to it over loopback,
// sets two settings and reads them back through the server.
using System;
using System.Collections.Generic;
using Ixvera.IFace.Aai;

/// <summary>
/// Settings keeps the values and Service hands out that one Settings object, so values set through
/// the connection are read back from the same dictionary.
/// </summary>
class Program
{
	class Settings : ISettings
	{
		private readonly Dictionary<string, string> mValues = new Dictionary<string, string>();

		public List<SettingItem> GetSetting(List<string> keys)
		{
			var items = new List<SettingItem>();
			// Both Settings methods lock mValues, so a read and a write in progress together never
			// see the dictionary half-updated.
			lock (mValues)
			{
				foreach (string key in keys)
				{
					string value;
					// A key that was never set gives an item with an empty Value rather than no
					// item, so the result has one item per requested key, in request order.
					items.Add(new SettingItem { Key = key, Value = mValues.TryGetValue(key, out value) ? value : "" });
				}
			}
			return items;
		}

		public void SetSetting(List<SettingItem> items)
		{
			lock (mValues)
			{
				foreach (SettingItem item in items)
				{
					// Items later in the list overwrite earlier ones with the same key.
					mValues[item.Key] = item.Value;
				}
			}
		}

		public PossibleValues GetPossibleValues(string key)
		{
			// Every key gets an empty PossibleValues.
			return new PossibleValues();
		}
	}

	class Service : IAAService
	{
		private readonly Settings mSettings = new Settings();

		public IServerSession RegisterClient(string name)
		{
			throw new NotSupportedException("This example only serves settings");
		}

		public ISettings GetSettingsServer(string name)
		{
			// The name is ignored, so every caller shares one settings store.
			return mSettings;
		}
	}

	static void Main()
	{
		AAServiceConnector.RegisterServer(new Service());
		IAAService service = AAServiceConnector.Connect();
		ISettings settings = service.GetSettingsServer("example");
		settings.SetSetting(new List<SettingItem>
		{
			new SettingItem { Key = "Language", Value = "en-GB" },
			new SettingItem { Key = "SessionTimeout", Value = "300" }
		});
		foreach (SettingItem item in settings.GetSetting(new List<string> { "Language", "SessionTimeout" }))
		{
			Console.WriteLine(item.Key + " = " + item.Value);
		}
		// The client connection is closed before the server stops.
		AAServiceConnector.Disconnect(service);
		AAServiceConnector.UnregisterServer();
	}
}
