/*
 * Declares a COM collection of PTZOption items that can be read by index or key, counted, or
 * enumerated.
 */
using System.Collections;
using System.Runtime.InteropServices;
namespace ZENNOREN
{
	[Guid("EDF60C07-BE8B-41B5-AE2E-2DC363B838AE")]
	[TypeIdentifier]
	[ComImport]
	public interface _PTZOptions : IEnumerable
	{
		PTZOption this[[In][MarshalAs(UnmanagedType.Struct)] object vntIndexKey]
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(0)]
			get;
		}

		[DispId(1745027072)]
		int Count
		{
			get;
		}

		/// <summary>
		/// Dispatch ID -4 is the COM new-enum slot; the marshaler turns the returned IEnumVARIANT
		/// into an IEnumerator so foreach works.
		/// </summary>
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DispId(-4)]
		new IEnumerator GetEnumerator();
	}
}
