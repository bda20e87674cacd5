/*
 * Defines a serializable exception for a module that failed to load, with constructors for a
 * message alone, a message with an inner exception, and deserialization.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;

namespace b
{
	[Serializable]
	internal class ModuleLoadException : Exception
	{
		// Needed for the inherited ISerializable interface
		protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context) 
		{
		}

		// Constructor used to supply Message and InnerException when
		// constructing exception objects
        public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
		{
		}

		// Constructor used to supply Message only when constructing exception objects
		public ModuleLoadException(string message) : base(message) 
		{
		}

		/// <summary>
		/// Fixed text describing an exception that occurred after the one that made a C++ module
		/// fail to load.
		/// </summary>
		public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
	}
}
