/*
 * Application exception type that carries only a message string to the base Exception.
 */
using System;

namespace CALRILOR.Backend.Common
{
	public class CalrilorException : System.Exception
	{
		public CalrilorException(string message) : base(message)
		{
		}
	}
}
