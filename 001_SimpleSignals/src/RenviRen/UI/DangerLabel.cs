/*
 * Defines item and orientation enumerations; the constructor accepts one of each and stores
 * neither.
 */
namespace SimpleSignals.UI
{
    using System.CodeDom.Compiler;
    using System.Windows.Forms;

    public class DangerLabel
    {
        public DangerLabel(ItemType itemType, OrientationType orientationType)
        {
        }
        public enum ItemType
        {
            Signal,
            EndButton
        }

        /// <summary>
        /// Explicit values fix the numbers seen when these are cast: Down 0, Up 1, Any 2.
        /// </summary>
        public enum OrientationType
        {
            Up = 1,
            Down = 0,
            Any = 2
        }
    }
}
