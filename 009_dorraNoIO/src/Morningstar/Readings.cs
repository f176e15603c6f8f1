namespace dorraNo.IO.Morningstar
{
	/// <summary>
	/// Represents a list of readings from a charge controller.
	/// </summary>
	public class Readings : DevicesList
	{
		/// <summary>
		/// This is internal, so callers outside the assembly cannot add readings to the list.
		/// </summary>
		internal void AddReading(IDevice reading)
		{
			base.Add(reading);
		}
	}
}
