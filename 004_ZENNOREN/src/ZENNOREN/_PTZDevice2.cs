/*
 * Declares a COM interface for a pan-tilt-zoom device that is imported by GUID, with each member
 * bound to a fixed dispatch ID; position and zoom are read-only properties and change only through
 * the move and zoom methods.
 */
using System;
using System.Runtime.InteropServices;
namespace ZENNOREN
{
	[Guid("1B4EA8B6-E257-4482-BEE8-A0EBA895B4C6")]
	[TypeIdentifier]
	[ComImport]
	public interface _PTZDevice2
	{
		[DispId(1745027076)]
		Capabilities Capabilities
		{
			get;
		}

		[DispId(1610809349)]
		bool Connect([In][Out] ref Array Options);

		[DispId(1745027075)]
		bool Connected
		{
			get;
		}

		[DispId(1745027074)]
		float Pan
		{
			get;
		}

		[DispId(1745027073)]
		float Tilt
		{
			get;
		}

		[DispId(1745027072)]
		float ZoomLevel
		{
			get;
		}

		[DispId(1610809350)]
		void Move([In] Directions Direction, [Optional][DefaultParameterValue(5f)][In] float Angle);

		[DispId(1610809351)]
		void MoveBoth([In] float PanAngle, [In] float TiltAngle);

		[DispId(1610809352)]
		void MoveTo([In] float Pan, [In] float Tilt, [In] float Zoom);

		[DispId(1610809353)]
		void Zoom([In] Zooms Direction, [Optional][DefaultParameterValue(0.25f)][In] float Amount);

		[DispId(1610809354)]
		void ZoomTo([In] float Zoom);

		[DispId(1610809355)]
		void Disconnect();
	}
}
