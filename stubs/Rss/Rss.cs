// Stand-in for the rest of the outside RSS 2.0 library whose files stand in 002_Common/src/Rss:
// only the members the program calls. RssFeed.Read loads the document at a URL or path and
// reads its RSS 2.0 channels and items.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Rss
{
	[Serializable]
	public abstract class RssElement
	{
	}

	public class RssModuleItem : RssElement
	{
		public string Name = RssDefault.String;
		public string Text = RssDefault.String;
	}

	public class RssItem : RssElement
	{
		public string Title = RssDefault.String;
		public string Description = RssDefault.String;
		public Uri Link = RssDefault.Uri;
		public DateTime PubDate = RssDefault.DateTime;

		public override string ToString()
		{
			return Title;
		}
	}

	public class RssChannel : RssElement
	{
		public string Title = RssDefault.String;
		public List<RssItem> Items = new List<RssItem>();
	}

	public class RssFeed
	{
		public List<RssChannel> Channels = new List<RssChannel>();

		public static RssFeed Read(string url)
		{
			XmlDocument document = new XmlDocument();
			document.Load(url);
			if (document.DocumentElement == null || document.DocumentElement.Name != "rss")
				throw new FormatException("Not an RSS document: " + url);
			RssFeed feed = new RssFeed();
			foreach (XmlElement channelNode in document.DocumentElement.SelectNodes("channel"))
			{
				RssChannel channel = new RssChannel { Title = Child(channelNode, "title") };
				foreach (XmlElement itemNode in channelNode.SelectNodes("item"))
				{
					RssItem item = new RssItem { Title = Child(itemNode, "title"), Description = Child(itemNode, "description") };
					Uri link;
					if (Uri.TryCreate(Child(itemNode, "link").Trim(), UriKind.Absolute, out link))
						item.Link = link;
					DateTime date;
					// RSS 2.0 dates are RFC 822, e.g. "Sat, 07 Sep 2002 09:42:31 GMT".
					if (DateTime.TryParse(Child(itemNode, "pubDate").Replace("GMT", "+0000"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out date))
						item.PubDate = date;
					channel.Items.Add(item);
				}
				feed.Channels.Add(channel);
			}
			return feed;
		}

		static string Child(XmlElement parent, string name)
		{
			XmlNode node = parent.SelectSingleNode(name);
			return node == null ? RssDefault.String : node.InnerText;
		}
	}
}
