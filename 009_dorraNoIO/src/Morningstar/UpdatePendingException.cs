using System;

namespace dorraNo.IO.Morningstar
{
	/// <summary>
	/// Represents an exception that is thrown if a request for a charge controller reading is made before data is available.
	/// </summary>
	class UpdatePendingException : Exception
	{
	}
}
