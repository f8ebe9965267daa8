/*
 * Holds fallback values for RSS fields, plus Check overloads that swap them in: a null string or
 * Uri becomes the matching default, and an int below Int is raised to it.
 */
using System;

namespace Rss {
    [Serializable()]
    public class RssDefault {
        public static readonly
        DateTime	DateTime =	System.DateTime.MinValue;
        public static readonly
        Uri			Uri =		new Uri("gopher://rss-net.sf.net");
        public	const	string		String =	"";
        public	const	int			Int	=		-1;
        
        public static string Check(string input) {
            return input == null ? RssDefault.String : input;
        }

        public static int Check(int input) {
            // For example, -5 becomes -1, while -1 and 0 pass through unchanged.
            return input < RssDefault.Int ? RssDefault.Int : input;
        }

        public static Uri Check(Uri input) {
            return input == null ? RssDefault.Uri : input;
        }
    }
}
