// Stands in for the VB runtime's type library VBA: the variant types a driver reports for its
// ports, with their documented values.
namespace VBA
{
	public enum VbVarType
	{
		vbInteger = 2,
		vbDouble = 5,
		vbString = 8,
		vbBoolean = 11,
		vbVariant = 12
	}
}
