using System.IO;
using System.Text;
using NLog;

namespace WpfGameLib
	{
	/// <summary>
	/// Helpers shared by the Logit / ToXML code of the game's item and list classes.
	/// </summary>
	public static class IdLibrary
		{
		/// <summary>
		/// How much a Logit call writes. Each family of classes has its own names for its depths,
		/// so every name is a member of its own.
		/// </summary>
		public enum LogDocDepth
			{
			SHORT, NONE, MEDIUM, BRIEF,
			AOS, AOSN, AOSNF, ALL, HEADER,
			simple, infinite, associated, aggregation,
			ONELINE, TERSE, NORMAL, VERBOSE, REF, OVERVIEW,
			LITE, FULL, SPARSE, MED, RAW,
			DEEP, SHALLOW, EVENT_ITEM, TO_STRING,
			TREE, MEMBERS, Flat,
			SINGLE_LINE_VALUES, PARENT_ONLY, DESCEND_TO_CHILDREN, SPECIAL_SAVE_FOR_RESULTS, BULLET
			};

		/// <summary>
		/// A StringWriter that reports UTF-8, so XmlSerializer writes encoding="utf-8".
		/// </summary>
		public class Utf8StringWriter : StringWriter
			{
			public override Encoding Encoding { get { return Encoding.UTF8; } }
			}

		public static bool WithinLoggerLevel( Logger aLogger, LogLevel aLevel )
			{
			return aLogger.IsEnabled( aLevel );
			}
		}
	}
