using System.Runtime.InteropServices;
namespace ZENNOREN
{
	/// <summary>
	/// The item type of _PTZOptions; no member of it is used here.
	/// </summary>
	[Guid("CE038EE8-3B38-482B-B239-F608C3F5D818")]
	[TypeIdentifier]
	[ComImport]
	public interface PTZOption
	{
	}
}
