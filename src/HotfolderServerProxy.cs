using System;using System.Text;using System.Collections.Generic;using System.Runtime.InteropServices;using Ipc = Ixvera.Proglibs.Ipc2;using System.Runtime.Serialization;using Ixvera.Proglibs.Dus;using System.IO;using Ixvera.IFace.Userlogin;
namespace Ixvera.IFace.Aai {
internal class HotfolderServerProxy : IHotfolderServer, Ipc.IProxy {
	/// <summary>
	/// Set as soon as ReleaseReferences runs, so the finalizer does not release a second time.
	/// </summary>
	private bool mDisposed = false;
	private Ipc.ConnectionHandler mConnectionHandler;
	private  readonly IInterfaceBrokers mBrokers;
	private byte mModuleId;
	public int StubId { get; }
	/// <summary>
	/// Starts at 1 for the reference this proxy was created with. IncreaseReferenceCount adds to
	/// it, and the whole total is sent in one remove-ref message.
	/// </summary>
	private int mReferenceCount = 1;
	internal HotfolderServerProxy(int stubId, Ipc.ConnectionHandler connectionHandler, IInterfaceBrokers brokers) {
		this.StubId = stubId;
		mConnectionHandler = connectionHandler;
		mBrokers = brokers;
		mModuleId = mConnectionHandler.GetModuleId("aai");
	}
	/// <summary>
	/// Finalizer path: releases the remote references if that has not been done yet. It swallows
	/// any exception, because an exception escaping a finalizer ends the process.
	/// </summary>
	~HotfolderServerProxy() {
		try {
			if (!mDisposed) {
				this.ReleaseReferences();
			}
		} catch (Exception) {
		}
	}
	public void ReleaseReferences() {
		mDisposed = true;

		if (mConnectionHandler.IsConnected)  {
			// 13 bytes = the 9-byte header (int, byte, int) used by the other methods, plus one
			// int for the reference count.
			Ipc.ByteStream toSend = mConnectionHandler.Allocate(13);

			Ipc.IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
			Ipc.ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
			Ipc.IntMarshaller.Encode(toSend.Writer, (int)FunctionID.HOTFOLDERSERVER__REMOVE_REF, mConnectionHandler);
			// The whole accumulated count is sent. For example, after two IncreaseReferenceCount
			// calls the stub is told to drop 3.
			Ipc.IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);

			Ipc.ByteStream res = mConnectionHandler.Send(toSend, true);
			mConnectionHandler.Free(res);
		}

		// Runs whether or not the connection is up, so the handler stops tracking this stub id
		// even when no message could be sent.
		mConnectionHandler.RemoveProxy(this.StubId);
	}

	public void IncreaseReferenceCount() {
		// Incremented under a lock on this proxy, so concurrent increments are not lost.
		lock(this) {
			mReferenceCount++;
		}
	}
	public void Subscribe(IHotfolderNotifications observer) {
		// Header size covers the stub id, module id and function id. The argument sizes are added
		// to it, so Allocate gets the same size that the encodes below write.
		int size = sizeof(int) + sizeof(byte) + sizeof(int);
		size += HotfolderNotificationsMarshaller.SizeOf(observer);
		Ipc.ByteStream toSend = mConnectionHandler.Allocate(size);
		Ipc.IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
		Ipc.ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
		Ipc.IntMarshaller.Encode(toSend.Writer, (int) FunctionID.HOTFOLDERSERVER_SUBSCRIBE, mConnectionHandler);

		HotfolderNotificationsMarshaller.Encode(toSend.Writer, observer, mConnectionHandler, mBrokers);

		// A void call carries no data back, so the reply stream is freed right away.
		Ipc.ByteStream result = mConnectionHandler.Send(toSend, true);
		mConnectionHandler.Free(result);
		// KeepAlive keeps the observer and this proxy reachable until Send has returned. This
		// stops the finalizer from releasing the remote references while the call is still in
		// flight.
		GC.KeepAlive(observer);
		GC.KeepAlive(this);
	}

	public void Unsubscribe(IHotfolderNotifications observer) {
		int size = sizeof(int) + sizeof(byte) + sizeof(int);
		size += HotfolderNotificationsMarshaller.SizeOf(observer);
		Ipc.ByteStream toSend = mConnectionHandler.Allocate(size);
		Ipc.IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
		Ipc.ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
		Ipc.IntMarshaller.Encode(toSend.Writer, (int) FunctionID.HOTFOLDERSERVER_UNSUBSCRIBE, mConnectionHandler);

		HotfolderNotificationsMarshaller.Encode(toSend.Writer, observer, mConnectionHandler, mBrokers);

		Ipc.ByteStream result = mConnectionHandler.Send(toSend, true);
		mConnectionHandler.Free(result);
		GC.KeepAlive(observer);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Arguments are encoded in parameter order, with the reply handler last. The stub decodes them
	/// in that same order, so both sides must change together.
	/// </summary>
	public void AddHotfolder(string name, string automatedWorkflowName, bool accessEveryone, int restrictToGroupId, IHotfolderReplyHandler replyHandler) {
		int size = sizeof(int) + sizeof(byte) + sizeof(int);
		size += Ipc.StringMarshaller.SizeOf(name);
		size += Ipc.StringMarshaller.SizeOf(automatedWorkflowName);
		size += Ipc.BoolMarshaller.SizeOf(accessEveryone);
		size += Ipc.IntMarshaller.SizeOf(restrictToGroupId);
		size += HotfolderReplyHandlerMarshaller.SizeOf(replyHandler);
		Ipc.ByteStream toSend = mConnectionHandler.Allocate(size);
		Ipc.IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
		Ipc.ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
		Ipc.IntMarshaller.Encode(toSend.Writer, (int) FunctionID.HOTFOLDERSERVER_ADD_HOTFOLDER, mConnectionHandler);

		Ipc.StringMarshaller.Encode(toSend.Writer, name, mConnectionHandler);
		Ipc.StringMarshaller.Encode(toSend.Writer, automatedWorkflowName, mConnectionHandler);
		Ipc.BoolMarshaller.Encode(toSend.Writer, accessEveryone, mConnectionHandler);
		Ipc.IntMarshaller.Encode(toSend.Writer, restrictToGroupId, mConnectionHandler);
		HotfolderReplyHandlerMarshaller.Encode(toSend.Writer, replyHandler, mConnectionHandler, mBrokers);

		Ipc.ByteStream result = mConnectionHandler.Send(toSend, true);
		mConnectionHandler.Free(result);
		GC.KeepAlive(replyHandler);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// The hotfolder id goes first, ahead of the same fields AddHotfolder sends.
	/// </summary>
	public void UpdateHotfolder(int hotfolderId, string name, string automatedWorkflowName, bool accessEveryone, int restrictToGroupId, IHotfolderReplyHandler replyHandler) {
		int size = sizeof(int) + sizeof(byte) + sizeof(int);
		size += Ipc.IntMarshaller.SizeOf(hotfolderId);
		size += Ipc.StringMarshaller.SizeOf(name);
		size += Ipc.StringMarshaller.SizeOf(automatedWorkflowName);
		size += Ipc.BoolMarshaller.SizeOf(accessEveryone);
		size += Ipc.IntMarshaller.SizeOf(restrictToGroupId);
		size += HotfolderReplyHandlerMarshaller.SizeOf(replyHandler);
		Ipc.ByteStream toSend = mConnectionHandler.Allocate(size);
		Ipc.IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
		Ipc.ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
		Ipc.IntMarshaller.Encode(toSend.Writer, (int) FunctionID.HOTFOLDERSERVER_UPDATE_HOTFOLDER, mConnectionHandler);

		Ipc.IntMarshaller.Encode(toSend.Writer, hotfolderId, mConnectionHandler);
		Ipc.StringMarshaller.Encode(toSend.Writer, name, mConnectionHandler);
		Ipc.StringMarshaller.Encode(toSend.Writer, automatedWorkflowName, mConnectionHandler);
		Ipc.BoolMarshaller.Encode(toSend.Writer, accessEveryone, mConnectionHandler);
		Ipc.IntMarshaller.Encode(toSend.Writer, restrictToGroupId, mConnectionHandler);
		HotfolderReplyHandlerMarshaller.Encode(toSend.Writer, replyHandler, mConnectionHandler, mBrokers);

		Ipc.ByteStream result = mConnectionHandler.Send(toSend, true);
		mConnectionHandler.Free(result);
		GC.KeepAlive(replyHandler);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// The id list is encoded by IntegerListMarshaller, and its SizeOf is added to the header like
	/// any other argument.
	/// </summary>
	public void DeleteHotfolders(List<int> hotfolderIds, IHotfolderReplyHandler replyHandler) {
		int size = sizeof(int) + sizeof(byte) + sizeof(int);
		size += IntegerListMarshaller.SizeOf(hotfolderIds);
		size += HotfolderReplyHandlerMarshaller.SizeOf(replyHandler);
		Ipc.ByteStream toSend = mConnectionHandler.Allocate(size);
		Ipc.IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
		Ipc.ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
		Ipc.IntMarshaller.Encode(toSend.Writer, (int) FunctionID.HOTFOLDERSERVER_DELETE_HOTFOLDERS, mConnectionHandler);

		IntegerListMarshaller.Encode(toSend.Writer, hotfolderIds, mConnectionHandler, mBrokers);
		HotfolderReplyHandlerMarshaller.Encode(toSend.Writer, replyHandler, mConnectionHandler, mBrokers);

		Ipc.ByteStream result = mConnectionHandler.Send(toSend, true);
		mConnectionHandler.Free(result);
		GC.KeepAlive(replyHandler);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Same pattern: two bools, then the reply handler, and the returned stream is freed without
	/// being read.
	/// </summary>
	public void EnableFilesharing(bool smbFilesharingEnabled, bool webdavFilesharingEnabled, IHotfolderReplyHandler replyHandler) {
		int size = sizeof(int) + sizeof(byte) + sizeof(int);
		size += Ipc.BoolMarshaller.SizeOf(smbFilesharingEnabled);
		size += Ipc.BoolMarshaller.SizeOf(webdavFilesharingEnabled);
		size += HotfolderReplyHandlerMarshaller.SizeOf(replyHandler);
		Ipc.ByteStream toSend = mConnectionHandler.Allocate(size);
		Ipc.IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
		Ipc.ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
		Ipc.IntMarshaller.Encode(toSend.Writer, (int) FunctionID.HOTFOLDERSERVER_ENABLE_FILESHARING, mConnectionHandler);

		Ipc.BoolMarshaller.Encode(toSend.Writer, smbFilesharingEnabled, mConnectionHandler);
		Ipc.BoolMarshaller.Encode(toSend.Writer, webdavFilesharingEnabled, mConnectionHandler);
		HotfolderReplyHandlerMarshaller.Encode(toSend.Writer, replyHandler, mConnectionHandler, mBrokers);

		Ipc.ByteStream result = mConnectionHandler.Send(toSend, true);
		mConnectionHandler.Free(result);
		GC.KeepAlive(replyHandler);
		GC.KeepAlive(this);
	}

}
}
