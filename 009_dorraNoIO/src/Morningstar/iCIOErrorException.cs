namespace dorraNo.IO.Morningstar
{
	/// <summary>
	/// Generate errors for the ICIO interface
	/// </summary>
	class ICIOErrorException : System.Runtime.InteropServices.ExternalException
	{
		public ICIOErrorException(ICIO.IOErrors errorCode, string message) : base(message)
		{
			// The error code is OR-ed into the low bits of 0x800A1000. For example, error code 5
			// gives HResult 0x800A1005.
			this.HResult = (int)(0x800A1000 | (int)errorCode);
		}
	}
}
