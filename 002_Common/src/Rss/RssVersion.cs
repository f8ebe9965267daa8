/*
 * RSS versions, with Empty and NotSupported placed ahead of the version values.
 */
using System;

namespace Rss
{
	#region RssVersion

	[Serializable]
	public enum RssVersion
	{
		Empty,
		NotSupported,
		RSS090,
		RSS091,
		RSS092,
		RSS10,
		RSS20,

	}

	#endregion
}
