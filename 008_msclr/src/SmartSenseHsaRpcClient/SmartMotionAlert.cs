/*
 * Wraps a native client handle for the motion alert, following the same pattern as
 * HumanPresenceDetection. Each setter makes one native call, turns a nonzero HRESULT into a
 * COMException and keeps the object reachable until the call returns. The StatusUpdated event
 * starts native callbacks on a pool thread for its first handler and stops them after its last.
 * Disposal stops callbacks, closes the handle and zeroes it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace SmartSenseHsaRpcClient
{
	public partial class SmartMotionAlert : IDisposable
	{
		/// <summary>
		/// Only the fields and their types are defined here; AlarmDuration is a TimeSpan, while the
		/// native setter takes whole seconds.
		/// </summary>
		public struct MotionAlertSetting
		{
			public bool				Capacity;
			public bool				Enabled;
			public bool				CameraAllowed;
			public TimeSpan				AlarmDuration;
			public uint				PhotoNumber;
			public string				PhotoAddress;
		}

		public delegate void SMAStatusUpdated();

		public event SMAStatusUpdated StatusUpdated
		{
			add
			{
				IntPtr pRpcClient = _rpcClient;

				// Native callbacks start only for the first handler and only while the handle is
				// open.
				if (_statusUpdated == null && pRpcClient != IntPtr.Zero)
				{
					ThreadPool.QueueUserWorkItem(CallbackWorker);
				}

				_statusUpdated = (SMAStatusUpdated)Delegate.Combine(_statusUpdated, value);
			}

			remove
			{
				_statusUpdated = (SMAStatusUpdated)Delegate.Remove(_statusUpdated, value);

				// With the last handler removed, callbacks stop until another handler is added.
				if (_statusUpdated == null)
				{
					IntPtr pRpcClient = _rpcClient;

					if (pRpcClient != IntPtr.Zero)
					{
						SMARpcClientStopCallback(pRpcClient);
					}
				}
				GC.KeepAlive(this);
			}
		}

		public void raise_StatusUpdated()
		{
			if (_statusUpdated != null)
			{
				_statusUpdated();
			}
		}

		public UInt64 Capability
		{
			get { return _capability; }
		}

		public void SetEnabled([MarshalAs(UnmanagedType.U1)] bool enabled)
		{
			IntPtr pRpcClient = _rpcClient;
			// true is sent as 1, false as 0.
			int hr = SetSMAEnabled(pRpcClient, enabled ? 1u : 0u);

			if (hr != 0)
			{
				throw new COMException("Failed to set motion alert enabled status", hr);
			}
			GC.KeepAlive(this);
		}

		public void SetCameraAllowed([MarshalAs(UnmanagedType.U1)] bool allowed)
		{
			IntPtr pRpcClient = _rpcClient;
			int hr = SetSMACameraAllowed(pRpcClient, allowed ? 1u : 0u);

			if (hr != 0)
			{
				throw new COMException("Failed to set motion alert camera allowed status", hr);
			}
			GC.KeepAlive(this);
		}

		public void SetAlarmDuration(TimeSpan duration)
		{
			IntPtr pRpcClient = _rpcClient;
			// The cast cuts TotalSeconds to whole seconds, so a duration of 90.7 seconds is sent
			// as 90.
			int hr = SetSMAAlarmDuration(pRpcClient, (uint)(duration.TotalSeconds));

			if (hr != 0)
			{
				throw new COMException("Failed to set motion alert alarm duration", hr);
			}
			GC.KeepAlive(this);
		}

		public void SetPhotoNumber(uint photoNumber)
		{
			IntPtr pRpcClient = _rpcClient;
			int hr = SetSMAPhotoNumber(pRpcClient, photoNumber);

			if (hr != 0)
			{
				throw new COMException("Failed to set motion alert photo number", hr);
			}
			GC.KeepAlive(this);
		}

		private void DisposeImp()
		{
			// The _disposed flag makes a repeated Dispose() call do nothing.
			if (!_disposed)
			{
				GC.KeepAlive(_handler);
				HandleDisposeImp();
				_disposed = true;
			}
		}

		private void HandleDisposeImp()
		{
			IntPtr pRpcClient = _rpcClient;

			// Callbacks stop before the handle is closed, and the zeroed field makes the event
			// accessors skip native calls afterwards.
			SMARpcClientStopCallback(pRpcClient);
			SMARpcClientClose(pRpcClient);

			_rpcClient = IntPtr.Zero;
			GC.KeepAlive(this);
		}

		private void OnStatusUpdated()
		{
			raise_StatusUpdated();
		}		

		private void CallbackWorker(Object o)
		{
			IntPtr pRpcClient = _rpcClient;
			SMARpcClientStartCallback(pRpcClient);
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				DisposeImp();
			}
			else
			{
				HandleDisposeImp();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}		

		private unsafe IntPtr _rpcClient;		
		private SMAStatusUpdated _statusUpdated;
		private SMAStatusUpdated _handler;
		private UInt64 _capability;
		private uint _version;
		private bool _disposed;
	}
}
