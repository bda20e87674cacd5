/*
 * Keeps a single stack of handlers, created by the static constructor, that run when the
 * application domain unloads or the process exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;

namespace b
{
	internal class ModuleUninitializer : Stack
	{
		[SecurityCritical]
		static ModuleUninitializer()
		{
			_ModuleUninitializer = new ModuleUninitializer();
		}

		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			// Setup the AppDomain and Process event handlers for the Singleton
			EventHandler UnloadEvent = new EventHandler(SingletonDomainUnload);
			AppDomain.CurrentDomain.DomainUnload += UnloadEvent;
			AppDomain.CurrentDomain.ProcessExit += UnloadEvent;
		}

		[SecurityCritical]
		[PrePrepareMethod]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			lock (_lock)
			{
				// A Stack enumerates from the top, so handlers run in reverse order of addition:
				// the last one added runs first.
				foreach (EventHandler handler in this)
				{
					handler(source, arguments);
				}
			}
		}

		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)		
		{
			bool lockAcquired = false;
			// The constrained region and the lockAcquired flag let the finally block release the
			// lock only when Monitor.Enter actually took it.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				Monitor.Enter(_lock, ref lockAcquired);
				// Prepares the handler ahead of time so it is ready to run during unload.
				RuntimeHelpers.PrepareDelegate(handler);
				Push(handler);
			}
			finally
			{
				if (lockAcquired)
				{
					Monitor.Exit(_lock);
				}
			}
		}
						
		internal static ModuleUninitializer _ModuleUninitializer;
		private static object _lock = new object();		
	}
}
