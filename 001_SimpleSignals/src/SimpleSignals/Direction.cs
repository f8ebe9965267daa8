/*
 * Three-way direction whose default (zero) value is Neutral, meaning neither Left nor Right.
 */
namespace SimpleSignals
{
    public enum Direction { Neutral, Left, Right }
}
