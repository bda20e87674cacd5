/*
 * Extends ModuleLoadException with a second, nested exception that is kept beside the primary one.
 * The nested exception is written to and read back from serialized data under one key, and
 * ToString prints it together with the primary one.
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
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		// Needed for the inherited ISerializable interface
		protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context) 
		{
			// Reads the value under the same key that GetObjectData writes, so the two names must
			// match.
			NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
		}

		// Constructor used to supply Message, InnerException and NestedException when
		// constructing exception objects
		public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
		{
			NestedException = nestedException;
		}

		public Exception NestedException
		{
			get
			{
				return _nestedException;
			}
			set
			{
				_nestedException = value;
			}
		}

		// Outputs the primary and the nested exception in one formatted string.
		public override string ToString()
		{
			string innerExceptionString;

			// A missing inner or nested exception prints as an empty section rather than failing.
			if (InnerException != null)
			{
				innerExceptionString = InnerException.ToString();
			}
			else
			{
				innerExceptionString = String.Empty;
			}

			string nestedExceptionString;

			if (NestedException != null)
			{
				nestedExceptionString = NestedException.ToString();
			}
			else
			{
				nestedExceptionString = String.Empty;
			}

			// With a message of "x" and no inner or nested exception, the result holds the type
			// name and "x", followed by empty primary and nested sections between their start and
			// end markers.
			return String.Format(formatString, 
				this.GetType(), 
				Message == null ? String.Empty : Message,
				innerExceptionString == null ? String.Empty : innerExceptionString,
				nestedExceptionString == null ? String.Empty : nestedExceptionString);
		}

		// Add the nested exception to the SerializationInfo construct
		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Stored after the base data, with typeof(Exception) as its declared type.
			info.AddValue("NestedException", NestedException, typeof(Exception));
		}

		private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

		private Exception _nestedException;
	}
}
