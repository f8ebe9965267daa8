using System;
using System.Drawing;

namespace SimpleSignals.Simulation
{
  /// <summary>
  /// Event arguments carrying the text to show when the mouse hovers over a simulation object
  /// </summary>
  public class SimObjectHoverArgs : EventArgs
  {
    /// <summary>
    /// The text describing the hovered object
    /// </summary>
    public string Text;

    /// <summary>
    /// Create a new instance with the given text
    /// </summary>
    /// <param name="Text">The text describing the hovered object</param>
    public SimObjectHoverArgs(string Text)
    {
      // The shown code never checks the text; a null is kept as it is.
      this.Text = Text;
    }
  }

  /// <summary>
  /// Event arguments for a click on a simulation object in design mode
  /// </summary>
  public class SimObjectDesignClickArgs : EventArgs
  {
    /// <summary>
    /// The object that was clicked
    /// </summary>
    public object obj;
    /// <summary>
    /// Whether the object is to be added
    /// </summary>
    public bool add;

    /// <summary>
    /// Create a new instance for the clicked object
    /// </summary>
    /// <param name="obj">The object that was clicked</param>
    /// <param name="add">Whether the object is to be added</param>
    public SimObjectDesignClickArgs(object obj, bool add)
    {
      this.obj = obj;
      this.add = add;
    }
  }

  /// <summary>
  /// Event arguments carrying a rectangle drawn with the mouse
  /// </summary>
  public class MouseRectArgs : EventArgs
  {
    /// <summary>
    /// The rectangle
    /// </summary>
    public Rectangle rect;

    /// <summary>
    /// Create a new instance for the given rectangle
    /// </summary>
    /// <param name="rect">The rectangle</param>
    public MouseRectArgs(Rectangle rect)
    {
      // Rectangle is a struct, so the args hold their own copy.
      this.rect = rect;
    }
  }
}
