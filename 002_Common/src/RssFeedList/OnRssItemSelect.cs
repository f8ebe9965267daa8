/*
 * Declares OnRssItemSelect, a handler signature taking the sender and plain EventArgs.
 */
using System;

namespace RssFeedList {
  public delegate void OnRssItemSelect(object sender, EventArgs e);
}
