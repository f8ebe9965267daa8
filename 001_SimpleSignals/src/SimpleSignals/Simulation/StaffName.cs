namespace SimpleSignals.Simulation
{
	/// <summary>
	/// A staff member's name from the panel's staffnames list.
	/// </summary>
	public class StaffName
	{
		public string First;
		public string Last;

		public StaffName(string first, string last)
		{
			First = first;
			Last = last;
		}

		public override string ToString()
		{
			return First + " " + Last;
		}
	}
}
