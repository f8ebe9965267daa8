/*
 * Cloud protocol kinds, with Empty and NotSupported ahead of the real protocols.
 */
using System;

namespace Rss
{
	#region RssCloudProtocol

	[Serializable]
	public enum RssCloudProtocol
	{
		Empty,
		NotSupported,
		XmlRpc,
		Soap,
		HttpPost,
	}

	#endregion
}
