/*
 * Checks that cluster security calls made through a remote session reach the server object and
 * that their results come back intact. Cluster answers each method by name with a value derived
 * from its arguments, and the first test traces a key exchange, signing, encryption and decryption
 * through it. The second test checks optional fields: a result whose ClusterInfo or Data was never
 * set arrives without it, while an empty string arrives present.
 */
using Ixvera.IFace.Aai;
using Xunit;

namespace Security.Tests
{
	public class ClusterSecurityTests
	{
		/// <summary>
		/// A cluster whose key is "key-" plus the receiver's public key; signatures and encryption
		/// are tagged with it.
		/// </summary>
		static object Cluster(string name, object[] args)
		{
			switch (name)
			{
				case "GetName": return "print cluster";
				case "GetKeyMaterial": return new KeyMaterial { ReceiverPublicKey = "pub-1", ReceiverNonce = "nonce-1" };
				// The exported key is derived from the receiver's public key and the nonce is
				// echoed back, so the material "pub-1"/"nonce-1" gives Key "key-pub-1" and
				// SenderNonce "nonce-1".
				case "ExportClusterInfoForKeyExchange":
					var material = (KeyMaterial)args[0];
					return new ClusterInfoResult
					{
						Result = ClusterResult.Success,
						ClusterInfo = new ClusterInfo { Key = "key-" + material.ReceiverPublicKey, ClusterName = "print cluster", Tag = "t1", SenderNonce = material.ReceiverNonce }
					};
				case "ImportClusterInfoFromKeyExchange":
					// Import succeeds only when the key matches the public key passed with it:
					// "key-pub-1" with "pub-1" gives Success, with "pub-2" InvalidParameters.
					return ((ClusterInfo)args[0]).Key == "key-" + args[1] ? ClusterResult.Success : ClusterResult.InvalidParameters;
				case "GenerateNewClusterInfo": return new ClusterInfo { Key = "key-new", ClusterName = "new cluster", Tag = "t2", SenderNonce = "" };
				// Only info tagged "t2" is accepted, so the generated info imports and the
				// exported info, tagged "t1", is refused.
				case "ImportClusterInfo": return ((ClusterInfo)args[0]).Tag == "t2" ? ClusterResult.Success : ClusterResult.InvalidParameters;
				case "SignData": return "signed(" + args[0] + ")";
				case "IsSignatureValid": return (string)args[1] == "signed(" + args[0] + ")";
				// The key, the flag and the data are joined with '/': ("ticket", "session", true)
				// gives "session/True/ticket", the bool written by its ToString.
				case "EncryptData": return args[1] + "/" + args[2] + "/" + args[0];
				case "DecryptData":
					string data = (string)args[0];
					// Decryption succeeds only when the text starts with the key and '/', and
					// keeps what follows the last '/': "session/True/ticket" with "session" gives
					// "ticket".
					return data.StartsWith(args[1] + "/")
						? new DecryptResult { Result = ClusterResult.Success, Data = data.Substring(data.LastIndexOf('/') + 1) }
						: new DecryptResult { Result = ClusterResult.InvalidParameters };
			}
			// Any other method name is answered with null.
			return null;
		}

		[Fact]
		public void KeysAreExchangedAndDataSignedAndEncryptedByTheServer()
		{
			var service = new Service { ClusterSecurityServer = Recorder.Of<IClusterSecurityServer>(Cluster) };
			using (var remote = new Remote(service))
			{
				IClusterSecurityServer cluster = remote.Session.GetClusterSecurityServer();
				Assert.Equal("print cluster", cluster.GetName());
				KeyMaterial material = cluster.GetKeyMaterial();
				Assert.Equal(new KeyMaterial { ReceiverPublicKey = "pub-1", ReceiverNonce = "nonce-1" }, material);

				ClusterInfoResult exported = cluster.ExportClusterInfoForKeyExchange(material);
				Assert.Equal(ClusterResult.Success, exported.Result);
				Assert.Equal(new ClusterInfo { Key = "key-pub-1", ClusterName = "print cluster", Tag = "t1", SenderNonce = "nonce-1" }, exported.ClusterInfo);
				Assert.Equal(ClusterResult.Success, cluster.ImportClusterInfoFromKeyExchange(exported.ClusterInfo, "pub-1"));
				Assert.Equal(ClusterResult.InvalidParameters, cluster.ImportClusterInfoFromKeyExchange(exported.ClusterInfo, "pub-2"));

				ClusterInfo generated = cluster.GenerateNewClusterInfo();
				Assert.Equal(new ClusterInfo { Key = "key-new", ClusterName = "new cluster", Tag = "t2", SenderNonce = "" }, generated);
				Assert.Equal(ClusterResult.Success, cluster.ImportClusterInfo(generated));
				Assert.Equal(ClusterResult.InvalidParameters, cluster.ImportClusterInfo(exported.ClusterInfo));

				Assert.Equal("signed(job 1)", cluster.SignData("job 1"));
				Assert.True(cluster.IsSignatureValid("job 1", "signed(job 1)"));
				Assert.False(cluster.IsSignatureValid("job 2", "signed(job 1)"));

				string encrypted = cluster.EncryptData("ticket", "session", true);
				Assert.Equal("session/True/ticket", encrypted);
				Assert.Equal("encrypted/False/x", cluster.EncryptData("x", "encrypted", false));
				Assert.Equal(new DecryptResult { Result = ClusterResult.Success, Data = "ticket" }, cluster.DecryptData(encrypted, "session"));
			}
		}

		[Fact]
		public void OptionalResultsArriveAbsentAsAbsentAndEmptyAsEmpty()
		{
			// Export never sets ClusterInfo, and DecryptData sets Data to "" for empty input and
			// leaves it null otherwise, so both absent and empty values cross the connection.
			var service = new Service
			{
				ClusterSecurityServer = Recorder.Of<IClusterSecurityServer>((name, args) => name switch
				{
					"ExportClusterInfoForKeyExchange" => new ClusterInfoResult { Result = ClusterResult.InvalidParameters },
					"DecryptData" => new DecryptResult { Result = (string)args[0] == "" ? ClusterResult.Success : ClusterResult.InvalidParameters, Data = (string)args[0] == "" ? "" : null },
					_ => null
				})
			};
			using (var remote = new Remote(service))
			{
				IClusterSecurityServer cluster = remote.Session.GetClusterSecurityServer();
				ClusterInfoResult exported = cluster.ExportClusterInfoForKeyExchange(new KeyMaterial());
				Assert.Equal(ClusterResult.InvalidParameters, exported.Result);
				Assert.False(exported.HasClusterInfo);

				DecryptResult refused = cluster.DecryptData("garbled", "session");
				Assert.Equal(ClusterResult.InvalidParameters, refused.Result);
				// A null Data arrives as absent, while the empty string below arrives present, so
				// presence is not judged by emptiness.
				Assert.False(refused.HasData);
				DecryptResult empty = cluster.DecryptData("", "session");
				Assert.True(empty.HasData);
				Assert.Equal("", empty.Data);
			}
		}
	}
}
