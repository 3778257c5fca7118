/*
 * Drives the email address and hotfolder servers through a registered service and a connected
 * client, checking that arguments, return values and reply-handler callbacks cross the connection
 * intact. The email server is a recorder whose answer function picks each result from the
 * arguments, so every assertion pins one rule: file suffix, path prefix, filter text or the
 * user-id flag. The hotfolder server is a small in-memory fake that tells its subscribers of a
 * change before replying. Its test runs one fixed sequence of edits and compares the ordered reply
 * results and notifications, ending with an add after Unsubscribe that reaches only the reply
 * handler.
 */
using System.Collections.Generic;
using System.Linq;
using Ixvera.IFace.Aai;
using Xunit;

namespace Security.Tests
{
	public class EmailAndHotfolderTests
	{
		/// <summary>
		/// The first recipient has a user id and the second has none, so a lookup that asks for
		/// user ids only returns just the first.
		/// </summary>
		static readonly List<EmailRecipient> Recipients = new List<EmailRecipient>
		{
			new EmailRecipient { UserId = "u17", EmailAdddress = "anna@example.com", UserDisplayName = "Anna" },
			new EmailRecipient { EmailAdddress = "desk@example.com", UserDisplayName = "Front desk" }
		};

		[Fact]
		public void EmailAddressesAreEditedImportedExportedAndLookedUp()
		{
			var service = new Service
			{
				EmailAddressServer = Recorder.Of<IEmailAddressServer>((name, args) =>
				{
					switch (name)
					{
						case "ImportEmailAddresses": return ((string)args[0]).EndsWith(".csv") ? Result.NoError : Result.SyntaxError;
						case "ExportEmailAddresses": return ((string)args[0]).StartsWith("/readonly") ? Result.WriteError : Result.NoError;
						case "GetEmailAddresses":
							// The lookup returns nothing directly; its result goes to the reply
							// handler passed as the third argument, with the filter text first and
							// the user-id flag second.
							var handler = (IGetEmailAddressesReplyHandler)args[2];
							// An empty filter becomes InvalidFilter instead of matching every
							// address, which Contains with an empty string would do.
							if ((string)args[0] == "")
								handler.Failed(DomainOperationResult.InvalidFilter);
							else
								handler.Succeeded(Recipients.Where(r => r.EmailAdddress.Contains((string)args[0]) && (!(bool)args[1] || r.HasUserId)).ToList());
							break;
					}
					return null;
				})
			};
			using (var remote = new Remote(service))
			{
				IEmailAddressServer server = remote.Session.GetEmailAddressServer();
				server.AddEmailAddresses(Recipients);
				// Args asserts that exactly one AddEmailAddresses call reached the server, and the
				// list it carried is compared item by item.
				Assert.Equal(Recipients, Recorder.Args(service.EmailAddressServer, "AddEmailAddresses")[0]);
				server.DeleteEmailAddresses(Recipients.AsEnumerable().Reverse().ToList());
				Assert.Equal(Recipients.AsEnumerable().Reverse(), (List<EmailRecipient>)Recorder.Args(service.EmailAddressServer, "DeleteEmailAddresses")[0]);

				Assert.Equal(Result.NoError, server.ImportEmailAddresses("/data/addresses.csv"));
				Assert.Equal(Result.SyntaxError, server.ImportEmailAddresses("/data/addresses.txt"));
				Assert.Equal(Result.NoError, server.ExportEmailAddresses("/data/out.csv"));
				Assert.Equal(Result.WriteError, server.ExportEmailAddresses("/readonly/out.csv"));

				// One handler takes all three replies, so its recorded calls come back in the
				// order of the lookups.
				var handler = Recorder.Of<IGetEmailAddressesReplyHandler>();
				server.GetEmailAddresses("example.com", false, handler);
				server.GetEmailAddresses("example.com", true, handler);
				server.GetEmailAddresses("", false, handler);
				var replies = Recorder.Calls(handler);
				Assert.Equal(new[] { "Succeeded", "Succeeded", "Failed" }, replies.Select(call => call.Name));
				Assert.Equal(Recipients, replies[0].Args[0]);
				Assert.Equal(Recipients.Take(1), (List<EmailRecipient>)replies[1].Args[0]);
				Assert.Equal(DomainOperationResult.InvalidFilter, replies[2].Args[0]);
			}
		}

		/// <summary>
		/// Keeps hotfolders by id and tells its observers of each change.
		/// </summary>
		class HotfolderServer : IHotfolderServer
		{
			/// <summary>
			/// Observers are called in subscription order, synchronously, before the reply handler
			/// gets its result.
			/// </summary>
			readonly List<IHotfolderNotifications> mObservers = new List<IHotfolderNotifications>();
			readonly Dictionary<int, Hotfolder> mHotfolders = new Dictionary<int, Hotfolder>();

			public void Subscribe(IHotfolderNotifications observer) { mObservers.Add(observer); }
			public void Unsubscribe(IHotfolderNotifications observer) { mObservers.Remove(observer); }

			public void AddHotfolder(string name, string automatedWorkflowName, bool accessEveryone, int restrictToGroupId, IHotfolderReplyHandler replyHandler)
			{
				// Names must be unique: a repeated name replies Exists and stores nothing, so no
				// observer hears of it.
				if (mHotfolders.Values.Any(h => h.Name == name))
				{
					replyHandler.Done(HotfolderResult.Exists);
					return;
				}
				// Ids follow the count, so the first hotfolder added gets 1 and the second 2,
				// which the test's update and delete rely on.
				int id = mHotfolders.Count + 1;
				mHotfolders[id] = Make(name, automatedWorkflowName, accessEveryone, restrictToGroupId);
				mObservers.ForEach(o => o.HotfolderAdded(id, mHotfolders[id]));
				replyHandler.Done(HotfolderResult.Ok);
			}

			public void UpdateHotfolder(int hotfolderId, string name, string automatedWorkflowName, bool accessEveryone, int restrictToGroupId, IHotfolderReplyHandler replyHandler)
			{
				// The entry is replaced whole by a freshly built one, so its paths and group
				// restriction are recomputed from the new arguments.
				mHotfolders[hotfolderId] = Make(name, automatedWorkflowName, accessEveryone, restrictToGroupId);
				mObservers.ForEach(o => o.HotfolderChanged(hotfolderId, mHotfolders[hotfolderId]));
				replyHandler.Done(HotfolderResult.Ok);
			}

			public void DeleteHotfolders(List<int> hotfolderIds, IHotfolderReplyHandler replyHandler)
			{
				foreach (int id in hotfolderIds)
				{
					// Each id is announced as stopped before it is removed, giving a Stopped,
					// Removed pair per id in list order.
					mObservers.ForEach(o => o.HotfolderStopped(id));
					mHotfolders.Remove(id);
					mObservers.ForEach(o => o.HotfolderRemoved(id));
				}
				replyHandler.Done(HotfolderResult.Ok);
			}

			public void EnableFilesharing(bool smbFilesharingEnabled, bool webdavFilesharingEnabled, IHotfolderReplyHandler replyHandler)
			{
				// Both flags are always reported, SMB first; the reply is NotEnabled only when
				// both are false.
				mObservers.ForEach(o => o.SmbFilesharingEnabledChanged(smbFilesharingEnabled));
				mObservers.ForEach(o => o.WebdavFilesharingEnabledChanged(webdavFilesharingEnabled));
				replyHandler.Done(smbFilesharingEnabled || webdavFilesharingEnabled ? HotfolderResult.Ok : HotfolderResult.NotEnabled);
			}

			/// <summary>
			/// With accessEveryone the group id becomes null; otherwise it is kept even when zero.
			/// The name scans gives the paths \\server\scans, /dav/scans and /hot/scans.
			/// </summary>
			static Hotfolder Make(string name, string workflow, bool accessEveryone, int groupId)
			{
				return new Hotfolder
				{
					Name = name,
					AutomatedWorkflowName = workflow,
					RestrictToGroupId = accessEveryone ? null : groupId,
					SmbPath = @"\\server\" + name,
					WebdavPath = "/dav/" + name,
					LocalPath = "/hot/" + name
				};
			}
		}

		[Fact]
		public void HotfoldersAreEditedAndEachChangeIsNotified()
		{
			using (var remote = new Remote(new Service { HotfolderServer = new HotfolderServer() }))
			{
				IHotfolderServer server = remote.Session.GetHotfolderServer();
				var observer = Recorder.Of<IHotfolderNotifications>();
				var handler = Recorder.Of<IHotfolderReplyHandler>();
				server.Subscribe(observer);

				server.AddHotfolder("scans", "Archive", true, 0, handler);
				server.AddHotfolder("invoices", "Print", false, 4, handler);
				server.AddHotfolder("scans", "Print", true, 0, handler);
				server.UpdateHotfolder(1, "scans", "Mail", false, 0, handler);
				server.DeleteHotfolders(new List<int> { 1, 2 }, handler);
				server.EnableFilesharing(true, false, handler);
				server.EnableFilesharing(false, false, handler);
				server.Unsubscribe(observer);
				// Added after Unsubscribe, so the handler records an eighth result while the
				// observer records nothing more.
				server.AddHotfolder("late", "Print", true, 0, handler);

				Assert.Equal(new object[] { HotfolderResult.Ok, HotfolderResult.Ok, HotfolderResult.Exists, HotfolderResult.Ok, HotfolderResult.Ok, HotfolderResult.Ok, HotfolderResult.NotEnabled, HotfolderResult.Ok },
					Recorder.Calls(handler).Select(call => call.Args[0]));
				var notes = Recorder.Calls(observer);
				Assert.Equal(new[] { "HotfolderAdded", "HotfolderAdded", "HotfolderChanged", "HotfolderStopped", "HotfolderRemoved", "HotfolderStopped", "HotfolderRemoved",
					"SmbFilesharingEnabledChanged", "WebdavFilesharingEnabledChanged", "SmbFilesharingEnabledChanged", "WebdavFilesharingEnabledChanged" }, notes.Select(call => call.Name));
				Assert.Equal(new object[] { 1, new Hotfolder { Name = "scans", AutomatedWorkflowName = "Archive", SmbPath = @"\\server\scans", WebdavPath = "/dav/scans", LocalPath = "/hot/scans" } }, notes[0].Args);
				Assert.Equal(new object[] { 2, new Hotfolder { Name = "invoices", AutomatedWorkflowName = "Print", RestrictToGroupId = 4, SmbPath = @"\\server\invoices", WebdavPath = "/dav/invoices", LocalPath = "/hot/invoices" } }, notes[1].Args);
				// A group id of zero is a restriction too, not an absent one.
				Assert.Equal(0, ((Hotfolder)notes[2].Args[1]).RestrictToGroupId);
				Assert.Equal(new object[] { 1 }, notes[3].Args);
				Assert.Equal(new object[] { 2 }, notes[6].Args);
				// From the eighth note on, the flags read true, false from the first
				// EnableFilesharing call and false, false from the second.
				Assert.Equal(new object[] { true, false, false, false }, notes.Skip(7).Select(call => call.Args[0]));
			}
		}
	}
}
