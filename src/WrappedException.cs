/*
 * Exception type that carries a message together with the exception that caused it.
 */
using System;

namespace App
{
	internal sealed class WrappedException : Exception
	{
		internal WrappedException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
