/*
 * Declares COM interop types for a pan-tilt-zoom device: a dual-purpose interface for connecting,
 * reading position and issuing move, zoom, iris, focus and preset commands, a separate interface
 * for continuous motion, and the enums those calls take. TypeIdentifier marks each type for type
 * equivalence, so these local declarations are matched to the COM types by GUID, or by scope and
 * name for the enums.
 */
using System;
using System.Runtime.InteropServices;

namespace ZENNOREN
{
    [ComImport]
    [Guid("F332AFA5-37BF-44CD-B591-C503C6A76BEF")]
    [TypeIdentifier]
    public interface _PTZDevice
    {
        Capabilities Capabilities { [DispId(1745027075)] get; }

        [DispId(1610809348)]
        bool Connect([In, Out] ref Array Options);

        bool Connected { [DispId(1745027074)] get; }

        float Pan { [DispId(1745027073)] get; }

        float Tilt { [DispId(1745027072)] get; }

        [DispId(1610809349)]
        bool Move([In] Directions Direction, [In] float Angle = 5f);

        [DispId(1610809350)]
        bool MoveTo([In] float Pan, [In] float Tilt);

        [DispId(1610809351)]
        bool Zoom([In] Zooms ZoomLevel);

        [DispId(1610809352)]
        bool Iris([In] Iris IrisLevel);

        [DispId(1610809353)]
        bool Focus([In] Focus FocusLevel);

        [DispId(1610809354)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Disconnect();

        [DispId(1610809355)]
        bool MoveBoth([In] float PanAngle, [In] float TiltAngle);

        [DispId(1610809356)]
        int PresetCount();

        [DispId(1610809357)]
        bool PresetGoto([In] int Preset);

        [DispId(1610809358)]
        bool PresetSave([In] int Preset);

        [DispId(1610809359)]
        void SetPanTilt([In] float Pan, [In] float Tilt);

        [DispId(1610809360)]
        bool Home();
    }
        [Guid("74EA15EF-A5ED-4C40-9174-E597DAFB12FE")]
        [ComImport]
        [TypeIdentifier]
        public interface _PTZContinuousControl
        {
            [DispId(1610809344)]
            void ContinuousMove([In] float Pan, [In] float Tilt);

            [DispId(1610809345)]
            void ContinuousZoom([In] float Amount);

            [DispId(1610809346)]
            void StopContinuous();
        }

        [TypeIdentifier("04b52bb1-7dba-4a29-98a5-7071b2383dd2", "ZENNOREN.Capabilities")]
        [Guid("9A6D1A21-CCF9-4364-A3BF-274770078C42")]
        public enum Capabilities
        {
            /// <summary>
            /// Most values are single bits meant to be combined, so a test such as (caps &amp;
            /// CapabilityZoom) != 0 checks one feature; CapabilityFullZoom is 132, which is 128 |
            /// 4, and CapabilityAutoFocus is 257, which is 256 | 1, so each sets more than one bit.
            /// </summary>
            CapabilityPan = 1,
            CapabilityTilt = 2,
            CapabilityZoom = 4,
            CapabilityIris = 8,
            CapabilityFocus = 16, // 0x00000010
            CapabilityPreset = 32, // 0x00000020
            CapabilityHome = 64, // 0x00000040
            CapabilityFullZoom = 132, // 0x00000084
            CapabilityAutoIris = 256, // 0x00000100
            CapabilityAutoFocus = 257, // 0x00000101
            CapabilityAutoFocus2 = 512, // 0x00000200
            CapabilityMultiport = 65536, // 0x00010000
            CapabilityContinuousMove = 131072, // 0x00020000
            CapabilityExtendedOptions = 262144, // 0x00040000
            CapabilityNoAddress = 524288, // 0x00080000
            CapabilityRelativeControl = 1048576, // 0x00100000
            CapabilitySimpleControl = 2097152, // 0x00200000
            CapabilityContinuousZoom = 4194304, // 0x00400000
            CapabilityNamedPresets = 8388608, // 0x00800000
        }

        [Guid("B7E90F8E-2F3F-4AE5-9140-CF5130D7375C")]
        [TypeIdentifier("04b52bb1-7dba-4a29-98a5-7071b2383dd2", "ZENNOREN.Directions")]
        public enum Directions
        {
            DirectionUp = 1,
            DirectionDown = 2,
            DirectionLeft = 4,
            DirectionRight = 8,
            /// <summary>
            /// Diagonals are bitwise ORs of the cardinal values: UpLeft 5 is Up 1 | Left 4, and
            /// downright 10 is Down 2 | Right 8.
            /// </summary>
            DirectionUpLeft = 5,
            Directionupright = 9,
            DirectionDownleft = 6,
            Directiondownright = 10, // 0x0000000A
        }

        [Guid("5B35EABC-B83A-4C51-AC84-7AE0AFD5DCCB")]
        [TypeIdentifier("04b52bb1-7dba-4a29-98a5-7071b2383dd2", "ZENNOREN.Focus")]
        public enum Focus
        {
            /// <summary>
            /// Zero selects automatic mode, here and in Iris.
            /// </summary>
            FocusAuto = 0,
            FocusNear = 1,
            FocusFar = 2,
        }

        [TypeIdentifier("04b52bb1-7dba-4a29-98a5-7071b2383dd2", "ZENNOREN.Iris")]
        [Guid("2D6CD6FF-A8E9-48EF-96D1-B660D5D78BC0")]
        public enum Iris
        {
            IrisAuto = 0,
            IrisOpen = 1,
            IrisClose = 2,
        }

        [TypeIdentifier("04b52bb1-7dba-4a29-98a5-7071b2383dd2", "ZENNOREN.Zooms")]
        [Guid("499ABA49-1947-4D90-9897-FD498A038E7B")]
        public enum Zooms
        {
            ZoomIn = 1,
            ZoomOut = 2,
        }
}
