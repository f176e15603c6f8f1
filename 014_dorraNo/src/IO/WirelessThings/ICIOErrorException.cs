/*
 * Wraps an ICIO error code in a COM-visible exception whose HRESULT carries that code.
 */
using System.Runtime.InteropServices;

namespace dorraNo.IO.WirelessThings
{
	class ICIOErrorException : ExternalException
	{
		public ICIOErrorException(ICIO.IOErrors errorCode, string message) : base(message)
		{
			// Ors the error code into 0x800A0000, so code 5 gives 0x800A0005.
			HResult = unchecked((int)0x800A0000) | (int)errorCode;
		}
	}
}
