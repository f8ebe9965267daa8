/*
 * Declares TimeChange, a handler signature taking the sender and a TimeChangeEventArgs.
 */
namespace Common.Helpers
{
    public delegate void TimeChange(object sender, TimeChangeEventArgs e);
}
