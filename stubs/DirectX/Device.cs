// Stand-in for Managed DirectX (Microsoft.DirectX.Direct3D), written for this project: only the
// members XfileConverter calls. The device is a plain holder; no rendering is done.
using System;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
	public enum DeviceType { Hardware = 1, Reference = 2, Software = 3 }

	[Flags]
	public enum CreateFlags { SoftwareVertexProcessing = 0x20, DisableDriverManagement = 0x100 }

	public enum SwapEffect { Discard = 1, Flip = 2, Copy = 3 }

	[Flags]
	public enum VertexFormats { Position = 0x2, Normal = 0x10, Texture1 = 0x100 }

	[Flags]
	public enum MeshFlags { SystemMemory = 0x110 }

	[Flags]
	public enum LockFlags { ReadOnly = 0x10 }

	public class PresentParameters
	{
		public bool Windowed;
		public SwapEffect SwapEffect;
	}

	public class Device
	{
		public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters)
		{
		}
	}

	public struct ExtendedMaterial
	{
	}

	public class CustomVertex
	{
		public struct PositionNormal
		{
			public float X, Y, Z, Nx, Ny, Nz;
		}

		public struct PositionNormalTextured
		{
			public float X, Y, Z, Nx, Ny, Nz, Tu, Tv;
		}
	}
}
