/*
 * Server-side counterpart of the hotfolder proxy: it decodes an incoming call, invokes the
 * matching method on the wrapped IHotfolderServer instance, and answers with an empty reply.
 * Receive reads a module byte and the function id. Each case then decodes the arguments in the
 * order the proxy wrote them, frees the request buffer, and calls Instance. The remove-ref call
 * hands its decrease amount to the connection handler instead of changing mReferenceCount
 * directly.
 */
using System;using System.Text;using System.Collections.Generic;using System.Runtime.InteropServices;using Ipc = Ixvera.Proglibs.Ipc2;using Ixvera.Proglibs.Ipc2;using Ixvera.Proglibs.Dus;using System.Runtime.Serialization;using System.IO;using Ixvera.IFace.Userlogin;
namespace Ixvera.IFace.Aai {
internal class HotfolderServerStub : Ipc.IStub {
	/// <summary>
	/// Starts at 1 for the reference held when the stub was created. IncreaseReferenceCount and
	/// DecreaseReferenceCount adjust it.
	/// </summary>
	private int mReferenceCount = 1;
	private readonly byte mModuleId;
	private readonly Ixvera.Proglibs.Ipc2.ConnectionHandler mConnection;
	private readonly  IInterfaceBrokers mBrokers;
	internal HotfolderServerStub(object key, int id, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers, IHotfolderServer instance) {
		mModuleId = ch.GetModuleId("aai");
		this.Key = key;
		this.Id = id;
		mConnection = ch;
		mBrokers = brokers;
		this.Instance = instance;
	}
	internal IHotfolderServer Instance { get; }
	public int Id { get; }
	public object Key { get; }

	/// <summary>
	/// Every method id is reported as loggable.
	/// </summary>
	public bool LogCall(int methodId) {
		return true;
	}

	public ByteStream Receive(ByteStream data, ConnectionHandler ch) {
		ByteStream result = null;
		// The module byte is read and thrown away, so that the method id comes next in the stream.
		Ipc.ByteMarshaller.Decode(data.Reader, ch);
		int methodId = Ipc.IntMarshaller.Decode(data.Reader, ch);
		FunctionID function = (FunctionID) methodId;
		switch(function)
		{
			case FunctionID.HOTFOLDERSERVER__REMOVE_REF:
				{
					int decrease = Ipc.IntMarshaller.Decode(data.Reader, ch);
					DecreaseReferenceCountLocked(decrease);
					// Remove-ref also gets a zero-length reply, and the request buffer is freed
					// after the amount is read.
					result = ch.Allocate(0);
					ch.Free(data);
				}
				break;
			case FunctionID.HOTFOLDERSERVER_SUBSCRIBE: {
				IHotfolderNotifications observer = HotfolderNotificationsMarshaller.Decode(data.Reader, ch, mBrokers);
				// The request buffer is freed once all arguments are decoded and before the call
				// into Instance, so it is not held for the length of that call.
				ch.Free(data);
				this.Instance.Subscribe(observer);
				int size = 0;
				// Void methods reply with a zero-length stream, which the proxy frees unread.
				result = ch.Allocate(size);
				break;
			}
			case FunctionID.HOTFOLDERSERVER_UNSUBSCRIBE: {
				IHotfolderNotifications observer = HotfolderNotificationsMarshaller.Decode(data.Reader, ch, mBrokers);
				ch.Free(data);
				this.Instance.Unsubscribe(observer);
				int size = 0;
				result = ch.Allocate(size);
				break;
			}
			case FunctionID.HOTFOLDERSERVER_ADD_HOTFOLDER: {
				string name = Ipc.StringMarshaller.Decode(data.Reader, ch);
				string automatedWorkflowName = Ipc.StringMarshaller.Decode(data.Reader, ch);
				bool accessEveryone = Ipc.BoolMarshaller.Decode(data.Reader, ch);
				int restrictToGroupId = Ipc.IntMarshaller.Decode(data.Reader, ch);
				IHotfolderReplyHandler replyHandler = HotfolderReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
				ch.Free(data);
				this.Instance.AddHotfolder(name, automatedWorkflowName, accessEveryone, restrictToGroupId, replyHandler);
				int size = 0;
				result = ch.Allocate(size);
				break;
			}
			case FunctionID.HOTFOLDERSERVER_UPDATE_HOTFOLDER: {
				int hotfolderId = Ipc.IntMarshaller.Decode(data.Reader, ch);
				string name = Ipc.StringMarshaller.Decode(data.Reader, ch);
				string automatedWorkflowName = Ipc.StringMarshaller.Decode(data.Reader, ch);
				bool accessEveryone = Ipc.BoolMarshaller.Decode(data.Reader, ch);
				int restrictToGroupId = Ipc.IntMarshaller.Decode(data.Reader, ch);
				IHotfolderReplyHandler replyHandler = HotfolderReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
				ch.Free(data);
				this.Instance.UpdateHotfolder(hotfolderId, name, automatedWorkflowName, accessEveryone, restrictToGroupId, replyHandler);
				int size = 0;
				result = ch.Allocate(size);
				break;
			}
			case FunctionID.HOTFOLDERSERVER_DELETE_HOTFOLDERS: {
				// Decoded in the order the proxy wrote them: the id list first, then the reply
				// handler.
				List<int> hotfolderIds = IntegerListMarshaller.Decode(data.Reader, ch, mBrokers);
				IHotfolderReplyHandler replyHandler = HotfolderReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
				ch.Free(data);
				this.Instance.DeleteHotfolders(hotfolderIds, replyHandler);
				int size = 0;
				result = ch.Allocate(size);
				break;
			}
			case FunctionID.HOTFOLDERSERVER_ENABLE_FILESHARING: {
				bool smbFilesharingEnabled = Ipc.BoolMarshaller.Decode(data.Reader, ch);
				bool webdavFilesharingEnabled = Ipc.BoolMarshaller.Decode(data.Reader, ch);
				IHotfolderReplyHandler replyHandler = HotfolderReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
				ch.Free(data);
				this.Instance.EnableFilesharing(smbFilesharingEnabled, webdavFilesharingEnabled, replyHandler);
				int size = 0;
				result = ch.Allocate(size);
				break;
			}
			 default:
				// An unknown method id is fatal, and result stays null.
				Dus.Fatal("Unsupported method: " + methodId);
				break;
		}
		return result;
	}

	public void IncreaseReferenceCount() {
		mReferenceCount++;
	}

	/// <summary>
	/// Returns the count after subtracting. The count must not go below zero; for example, a count
	/// of 2 minus 3 trips the assertion.
	/// </summary>
	public int DecreaseReferenceCount(int amount) {
		mReferenceCount -= amount;
		Dus.Assert(mReferenceCount >= 0, "Negative reference count");
		return mReferenceCount;
	}
	/// <summary>
	/// Passes the decrease to the connection handler, together with this stub and the
	/// IHotfolderServer type, rather than changing mReferenceCount here.
	/// </summary>
	private void DecreaseReferenceCountLocked(int amount) {
		mConnection.DecreaseStubReferenceCount(this, amount, typeof(IHotfolderServer));
	}

}
}
