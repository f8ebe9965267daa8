/*
 * Carries one of four cascade change directions, to or from the left or right, as read-only event
 * data.
 */
using System;

namespace SimpleSignals
{
	public class CascadeEventArgs : EventArgs
	{
        public enum CascadeChangeType { FromLeft, ToLeft, FromRight, ToRight };

        private CascadeChangeType type;
        public CascadeChangeType Type { get { return type; } }

        public CascadeEventArgs(CascadeChangeType type)
        {
            this.type = type;
        }
	}
}
