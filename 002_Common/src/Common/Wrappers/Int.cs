/*
 * Mutable reference box for an int that callers can share and update, holding -1 when built
 * without a value.
 */
namespace Common.Wrappers
{
	public class Int
	{
		public Int() { }

		public Int(int value) { Value = value; }

		int value = -1;
		public int Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}
}
