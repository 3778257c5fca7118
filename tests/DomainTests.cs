/*
 * Checks that domain configuration calls made through a remote session reach a local configurator
 * and that their replies come back intact. DomainConfigurator keeps domains in a dictionary, tells
 * each subscribed observer of every change before answering through the reply handler, and checks
 * credentials against one fixed user. The tests pass recorders as reply handlers and observer,
 * then compare the recorded calls by name and arguments, including domains whose optional fields
 * are all set and ones where they are all unset.
 */
using System.Collections.Generic;
using System.Linq;
using Ixvera.IFace.Aai;
using Xunit;

namespace Security.Tests
{
	public class DomainTests
	{
		/// <summary>
		/// Keeps domains by id, tells its observers of each change and answers look-ups from a
		/// directory of one user, "anna" with password "pw", in the domain CORP.
		/// </summary>
		class DomainConfigurator : IDomainConfigurator
		{
			/// <summary>
			/// Observers in subscription order; each change is sent to all of them before the reply
			/// handler is called.
			/// </summary>
			readonly List<IDomainNotifications> mObservers = new List<IDomainNotifications>();
			readonly Dictionary<int, Domain> mDomains = new Dictionary<int, Domain>();
			/// <summary>
			/// Public so a test can check which client names reached Subscribe.
			/// </summary>
			public readonly List<string> Clients = new List<string>();
			/// <summary>
			/// Shared by every instance: TestDomain reports its count and first entry, and
			/// GetDomainGroups returns it whole.
			/// </summary>
			static readonly List<DomainGroup> Groups = new List<DomainGroup>
			{
				new DomainGroup { Name = "Operators", Description = "day shift", DistinguishedName = "CN=Operators,DC=corp" },
				new DomainGroup { Name = "Admins", DistinguishedName = "CN=Admins,DC=corp" }
			};
			static readonly List<EmailRecipient> Addresses = new List<EmailRecipient>
			{
				new EmailRecipient { UserId = "anna", EmailAdddress = "anna@corp.example", UserDisplayName = "Anna" },
				new EmailRecipient { EmailAdddress = "scans@corp.example", UserDisplayName = "Scans" }
			};

			public void Subscribe(string clientName, IDomainNotifications observer) { Clients.Add(clientName); mObservers.Add(observer); }
			public void Unsubscribe(IDomainNotifications observer) { mObservers.Remove(observer); }

			public void GetDomainControllers(string fullyQualifiedDomainName, IGetDomainControllersReplyHandler replyHandler)
			{
				// Hosts are derived from the requested name: "corp.example" gives
				// "dc1.corp.example" on 389 and "dc2.corp.example" on 636.
				replyHandler.Done(new List<DomainController>
				{
					new DomainController { Hostname = "dc1." + fullyQualifiedDomainName, Port = 389 },
					new DomainController { Hostname = "dc2." + fullyQualifiedDomainName, Port = 636 }
				});
			}

			public void AddDomain(Domain domainToAdd, IEditDomainReplyHandler replyHandler)
			{
				// Names are compared exactly, so adding Bare a second time gives
				// FailedDuplicateName and no notification.
				if (mDomains.Values.Any(d => d.DomainName == domainToAdd.DomainName))
				{
					replyHandler.Done(EditDomainResult.FailedDuplicateName);
					return;
				}
				// The id is the count plus one, so ids are 1, 2, … while nothing is deleted; after
				// deleting 1 and 2 the count is 0 and the next domain gets id 1 again.
				int id = mDomains.Count + 1;
				mDomains[id] = domainToAdd;
				mObservers.ForEach(o => o.DomainAdded(id, domainToAdd));
				replyHandler.Done(EditDomainResult.Success);
			}

			public void UpdateDomain(int id, Domain domainToUpdate, IEditDomainReplyHandler replyHandler)
			{
				// An id never added, such as 7 in the test, gives FailedDomainNoLongerExists
				// without a notification.
				if (!mDomains.ContainsKey(id))
				{
					replyHandler.Done(EditDomainResult.FailedDomainNoLongerExists);
					return;
				}
				mDomains[id] = domainToUpdate;
				mObservers.ForEach(o => o.DomainChanged(id, domainToUpdate));
				replyHandler.Done(EditDomainResult.Success);
			}

			public void DeleteDomains(List<int> ids, IReplyHandler replyHandler)
			{
				// Ids are removed without checking that they exist, and observers get the whole
				// list as passed.
				ids.ForEach(id => mDomains.Remove(id));
				mObservers.ForEach(o => o.DomainsRemoved(ids));
				replyHandler.Done();
			}

			public void TestDomain(string username, string plainTextPassword, string userId, Domain domainToTest, ITestDomainReplyHandler replyHandler)
			{
				// Wrong credentials still report group success with the shared groups, but no
				// matching addresses and an empty list.
				if (username != "anna" || plainTextPassword != "pw")
				{
					replyHandler.Done(DomainOperationResult.InvalidCredentials, "", 0, "", DomainOperationResult.Success, Groups.Count, Groups[0], DomainOperationResult.NoMatchingObjectsFound, new List<EmailRecipient>());
					return;
				}
				// With the right credentials the name is built from the tested domain, "CORP"
				// giving "Anna of CORP", and only addresses whose UserId equals userId are
				// returned.
				replyHandler.Done(DomainOperationResult.Success, "Anna of " + domainToTest.DomainName, 2, "Operators", DomainOperationResult.Success, Groups.Count, Groups[0],
					DomainOperationResult.Success, Addresses.Where(a => a.UserId == userId).ToList());
			}

			public void AuthenticateUser(string username, string plainTextPassword, string domainName, IAuthenticateUserReplyHandler replyHandler)
			{
				// Only anna with pw in CORP succeeds; a failure in CORP is InvalidCredentials and
				// in any other domain DomainNotFound, whatever the password.
				if (username == "anna" && plainTextPassword == "pw" && domainName == "CORP")
					replyHandler.Success("anna@corp.example", domainName, "Anna", "corp.example", Groups.Select(g => g.Name).ToList(), "anna@corp.example");
				else
					replyHandler.Failed(username + "@" + domainName, domainName, domainName == "CORP" ? DomainOperationResult.InvalidCredentials : DomainOperationResult.DomainNotFound);
			}

			public void GetEmailAddressWithoutLoggedInOperator(string filter, IGetEmailAddressesReplyHandler replyHandler)
			{
				// An empty filter fails; otherwise addresses containing the filter are returned,
				// "corp.example" matching both and "scans" only the second.
				if (filter == "")
					replyHandler.Failed(DomainOperationResult.InvalidFilter);
				else
					replyHandler.Succeeded(Addresses.Where(a => a.EmailAdddress.Contains(filter)).ToList());
			}

			public void GetEmailAddressWithLoggedInOperator(string authenticationUserPrincipalName, string plainTextPassword, string filter, IGetEmailAddressesReplyHandler replyHandler)
			{
				if (authenticationUserPrincipalName == "anna@corp.example" && plainTextPassword == "pw")
					GetEmailAddressWithoutLoggedInOperator(filter, replyHandler);
				else
					replyHandler.Failed(DomainOperationResult.InvalidCredentials);
			}

			public void GetDomainGroups(string domainName, string authenticationUserPrincipalName, string plainTextPassword, IGetDomainGroupsReplyHandler replyHandler)
			{
				// The groups are returned only with the right credentials; the name is lowered and
				// suffixed either way, "LAB" giving "lab.example".
				bool allowed = authenticationUserPrincipalName == "anna@corp.example" && plainTextPassword == "pw";
				replyHandler.Done(new GetDomainGroupsResult
				{
					ResultCode = allowed ? DomainOperationResult.Success : DomainOperationResult.InvalidCredentials,
					FullyQualifiedDomainName = domainName.ToLowerInvariant() + ".example",
					Groups = allowed ? Groups : null
				});
			}
		}

		/// <summary>
		/// Every optional field is set, Port to 0 and IsHostChosenFromDetectedList to false among
		/// them, so a zero or false value can be checked to arrive present.
		/// </summary>
		static readonly Domain Full = new Domain
		{
			DomainName = "CORP", Description = "head office", FullyQualifiedDomainName = "corp.example", UserNameSuffix = "@CORP.EXAMPLE",
			HostName = "dc1.corp.example", Port = 0, IsHostChosenFromDetectedList = false, AuthenticationStrategy = DomainAuthenticationStrategy.AsSpecifiedInConfig,
			LoginUserName = "svc-printer", LoginPassword = "s3cret", SearchBase = "DC=corp,DC=example", MaxNofEntries = 500, Timeout = 30,
			EnableForOperatorLogin = true, OperatorLoginSearchFilter = "(sAMAccountName=%s)", DisplayNameAttribute = "displayName", MemberOfAttribute = "memberOf",
			GroupsSearchFilter = "(objectClass=group)", GroupNameAttribute = "cn", GroupDescriptionAttribute = "description", GroupDistinguishedNameAttribute = "distinguishedName",
			EnableForScanToEmail = true, ScanToEmailSearchFilter = "(mail=%s*)", EmailAddressAttribute = "mail", NfcCardIdSearchFilter = "(cardId=%s)"
		};

		/// <summary>
		/// Leaves every optional field unset, so they can be checked to arrive absent.
		/// </summary>
		static readonly Domain Bare = new Domain { DomainName = "LAB", FullyQualifiedDomainName = "lab.example", AuthenticationStrategy = DomainAuthenticationStrategy.Anonymous, MaxNofEntries = 10, Timeout = 5 };

		[Fact]
		public void DomainsAreEditedTestedAndEachChangeIsNotified()
		{
			var configurator = new DomainConfigurator();
			using (var remote = new Remote(new Service { DomainConfigurator = configurator }))
			{
				IDomainConfigurator domains = remote.Session.GetDomainConfigurator();
				var observer = Recorder.Of<IDomainNotifications>();
				var edits = Recorder.Of<IEditDomainReplyHandler>();
				// Subscribed before any edit, so the observer sees every change up to the
				// unsubscribe.
				domains.Subscribe("admin page", observer);
				Assert.Equal(new[] { "admin page" }, configurator.Clients);

				domains.AddDomain(Full, edits);
				domains.AddDomain(Bare, edits);
				// Fails as a duplicate name, since Bare was just added with id 2.
				domains.AddDomain(Bare, edits);
				var renamed = new Domain(Bare) { Description = "test lab", HostName = "dc9.lab.example" };
				// Id 2 is Bare's, so this succeeds and notifies DomainChanged.
				domains.UpdateDomain(2, renamed, edits);
				domains.UpdateDomain(7, renamed, edits);
				var done = Recorder.Of<IReplyHandler>();
				domains.DeleteDomains(new List<int> { 1, 2 }, done);
				// After unsubscribing, the next add still answers through edits but notifies no
				// one, so edits records six results and the observer four calls.
				domains.Unsubscribe(observer);
				domains.AddDomain(Bare, edits);

				// The six replies in call order: add Full, add Bare, duplicate Bare, update 2,
				// update 7, and the add after the delete.
				Assert.Equal(new object[] { EditDomainResult.Success, EditDomainResult.Success, EditDomainResult.FailedDuplicateName, EditDomainResult.Success,
					EditDomainResult.FailedDomainNoLongerExists, EditDomainResult.Success }, Recorder.Calls(edits).Select(call => call.Args[0]));
				Assert.Single(Recorder.Calls(done));
				Assert.Equal(new (string, object[])[]
				{
					("DomainAdded", new object[] { 1, Full }),
					("DomainAdded", new object[] { 2, Bare }),
					("DomainChanged", new object[] { 2, renamed }),
					("DomainsRemoved", new object[] { new List<int> { 1, 2 } })
				}, Recorder.Calls(observer));
				// Optional fields set to zero, false or empty arrive set; unset ones arrive unset.
				var full = (Domain)Recorder.Calls(observer)[0].Args[1];
				Assert.True(full.HasUserNameSuffix && full.HasHostName && full.HasPort && full.HasIsHostChosenFromDetectedList && full.HasLoginUserName && full.HasLoginPassword && full.HasSearchBase);
				var bare = (Domain)Recorder.Calls(observer)[1].Args[1];
				Assert.False(bare.HasUserNameSuffix || bare.HasHostName || bare.HasPort || bare.HasIsHostChosenFromDetectedList || bare.HasLoginUserName || bare.HasLoginPassword || bare.HasSearchBase);

				var controllers = Recorder.Of<IGetDomainControllersReplyHandler>();
				domains.GetDomainControllers("corp.example", controllers);
				Assert.Equal(new List<DomainController> { new DomainController { Hostname = "dc1.corp.example", Port = 389 }, new DomainController { Hostname = "dc2.corp.example", Port = 636 } },
					Recorder.Args(controllers, "Done")[0]);

				var tests = Recorder.Of<ITestDomainReplyHandler>();
				// Right credentials in CORP; the wrong password below still gets the group count 2
				// and the first group.
				domains.TestDomain("anna", "pw", "anna", Full, tests);
				domains.TestDomain("anna", "wrong", "anna", Bare, tests);
				var results = Recorder.Calls(tests);
				Assert.Equal(new object[] { DomainOperationResult.Success, "Anna of CORP", 2, "Operators", DomainOperationResult.Success, 2,
					new DomainGroup { Name = "Operators", Description = "day shift", DistinguishedName = "CN=Operators,DC=corp" }, DomainOperationResult.Success,
					new List<EmailRecipient> { new EmailRecipient { UserId = "anna", EmailAdddress = "anna@corp.example", UserDisplayName = "Anna" } } }, results[0].Args);
				Assert.Equal(new object[] { DomainOperationResult.InvalidCredentials, "", 0, "", DomainOperationResult.Success, 2,
					new DomainGroup { Name = "Operators", Description = "day shift", DistinguishedName = "CN=Operators,DC=corp" }, DomainOperationResult.NoMatchingObjectsFound,
					new List<EmailRecipient>() }, results[1].Args);
			}
		}

		[Fact]
		public void UsersAddressesAndGroupsAreLookedUpInTheDomain()
		{
			using (var remote = new Remote(new Service { DomainConfigurator = new DomainConfigurator() }))
			{
				IDomainConfigurator domains = remote.Session.GetDomainConfigurator();
				var logins = Recorder.Of<IAuthenticateUserReplyHandler>();
				// Right credentials, wrong password in CORP, and a user in the unknown domain LAB
				// give Success, InvalidCredentials and DomainNotFound in that order.
				domains.AuthenticateUser("anna", "pw", "CORP", logins);
				domains.AuthenticateUser("anna", "nope", "CORP", logins);
				domains.AuthenticateUser("bob", "pw", "LAB", logins);
				Assert.Equal(new (string, object[])[]
				{
					("Success", new object[] { "anna@corp.example", "CORP", "Anna", "corp.example", new List<string> { "Operators", "Admins" }, "anna@corp.example" }),
					("Failed", new object[] { "anna@CORP", "CORP", DomainOperationResult.InvalidCredentials }),
					("Failed", new object[] { "bob@LAB", "LAB", DomainOperationResult.DomainNotFound })
				}, Recorder.Calls(logins));

				var addresses = Recorder.Of<IGetEmailAddressesReplyHandler>();
				domains.GetEmailAddressWithoutLoggedInOperator("corp.example", addresses);
				domains.GetEmailAddressWithoutLoggedInOperator("", addresses);
				domains.GetEmailAddressWithLoggedInOperator("anna@corp.example", "pw", "scans", addresses);
				domains.GetEmailAddressWithLoggedInOperator("anna@corp.example", "nope", "scans", addresses);
				Assert.Equal(new (string, object[])[]
				{
					("Succeeded", new object[] { new List<EmailRecipient>
					{
						new EmailRecipient { UserId = "anna", EmailAdddress = "anna@corp.example", UserDisplayName = "Anna" },
						new EmailRecipient { EmailAdddress = "scans@corp.example", UserDisplayName = "Scans" }
					} }),
					("Failed", new object[] { DomainOperationResult.InvalidFilter }),
					("Succeeded", new object[] { new List<EmailRecipient> { new EmailRecipient { EmailAdddress = "scans@corp.example", UserDisplayName = "Scans" } } }),
					("Failed", new object[] { DomainOperationResult.InvalidCredentials })
				}, Recorder.Calls(addresses));

				var groups = Recorder.Of<IGetDomainGroupsReplyHandler>();
				domains.GetDomainGroups("CORP", "anna@corp.example", "pw", groups);
				// Wrong password: the result still carries "lab.example", but Groups stays null,
				// which is checked apart below.
				domains.GetDomainGroups("LAB", "anna@corp.example", "nope", groups);
				var results = Recorder.Calls(groups).Select(call => (GetDomainGroupsResult)call.Args[0]).ToList();
				Assert.Equal(new GetDomainGroupsResult
				{
					ResultCode = DomainOperationResult.Success, FullyQualifiedDomainName = "corp.example",
					Groups = new List<DomainGroup>
					{
						new DomainGroup { Name = "Operators", Description = "day shift", DistinguishedName = "CN=Operators,DC=corp" },
						new DomainGroup { Name = "Admins", DistinguishedName = "CN=Admins,DC=corp" }
					}
				}, results[0]);
				Assert.Equal(new GetDomainGroupsResult { ResultCode = DomainOperationResult.InvalidCredentials, FullyQualifiedDomainName = "lab.example" }, results[1]);
				Assert.Null(results[1].Groups);
			}
		}
	}
}
