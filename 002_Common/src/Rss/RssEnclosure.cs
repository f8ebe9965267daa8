namespace Rss
{
	using System;

	/// <summary>
	///		Enclosure is the RSS2.0 element that indicates what object
	///		an RSS fragment can be downloaded from.  This element
	///		is commonly used for codecasting wherein an MP3 file
	///		is described within the RSS fragment and downloaded from
	///		that 'enclosure' location.
	/// </summary>
	[Serializable()]
	public class RssEnclosure : RssElement
	{
		/// <summary>
		/// The length starts at -1, meaning not set.
		/// </summary>
		Uri uri = RssDefault.Uri;
		int length = -1;
		string type = "";

		public RssEnclosure() { }

		/// <summary>
		///		Required, a standard URL pointing to the resource being
		///		enclosed (downloaded).
		/// </summary>
		public Uri Url
		{ get { return uri; } set { uri = RssDefault.Check(value); } }

		/// <summary>
		///		The length of the downloaded resource in bytes.
		/// </summary>
		public int Length
		{ get { return length; } set { length = RssDefault.Check(value); } }

		/// <summary>
		///		Required, the standard Internet Media Type (MIME type) of
		///		the resource being enclosed.  Example: audio/mpeg
		/// </summary>
		public string Type
		{ get { return type; } set { type = RssDefault.Check(value); } }
	}
}
