/*
 * Holds the date and time patterns used for exact parsing, and a helper that cuts a DateTime down
 * to whole seconds.
 */
namespace EVBERO.Utilities
{
	public static class DateUtils
	{
		public static readonly DateTime MinDate = new DateTime(1900, 1, 1);
		/// <summary>
		/// Order matters because exact parsing with several patterns takes the first one that fits:
		/// 01/02/2024 meets dd/MM/yyyy before MM/dd/yyyy, so it is read as 1 February.
		/// </summary>
		public static readonly string[] DATE_FORMATS = new string[]{
			DATETIME_FORMAT_N,
			DATETIME_FORMAT_120, DATETIME_FORMAT_25, DATETIME_FORMAT_A2A,
			DATETIME_FORMAT_112, DATETIME_FORMAT_103, DATETIME_FORMAT_105, DATETIME_FORMAT_101, DATETIME_FORMAT_110,
			DATETIME_FORMAT_126, DATETIME_FORMAT_114, DATETIME_FORMAT_114B,
			DATETIME_FORMAT_115, DATETIME_FORMAT_116, DATETIME_FORMAT_117, DATETIME_FORMAT_118
		};

		public const string DATETIME_FORMAT_120 = "yyyy-MM-dd HH:mm:ss";
		public const string DATETIME_FORMAT_25 = "yyyy-MM-dd HH:mm:ss.fff";
		public const string DATETIME_FORMAT_A2A = "yyyyMMddHHmmss";

		public const string DATETIME_FORMAT_126 = "yyyy-MM-ddTHH:mm:ss.fff";
		public const string DATETIME_FORMAT_114 = "HH:mm:ss.fff";
		public const string DATETIME_FORMAT_114B = "HH:mm:ss";

		public const string DATETIME_FORMAT_112 = "yyyyMMdd";
		public const string DATETIME_FORMAT_103 = "dd/MM/yyyy"; // British/French
		public const string DATETIME_FORMAT_105 = "dd-MM-yyyy"; // German
		public const string DATETIME_FORMAT_101 = "MM/dd/yyyy"; // USA
		public const string DATETIME_FORMAT_110 = "MM-dd-yyyy"; // USA
		public const string DATETIME_FORMAT_N = "yyyy-MM-dd";   // US-USA / European / Australian
		public const string DATETIME_FORMAT_115 = "d/M/yyyy"; // British/French
		public const string DATETIME_FORMAT_116 = "d-M-yyyy"; // German
		public const string DATETIME_FORMAT_117 = "M-d-yyyy"; // USA
		public const string DATETIME_FORMAT_118 = "M/d/yyyy"; // USA

		/// <summary>
		/// Defaults to Local kind, so a UTC value keeps its clock numbers but is labelled Local.
		/// </summary>
		public static DateTime Trim(this DateTime dt)
		{
			return dt.Trim(DateTimeKind.Local);
		}

		public static DateTime Trim(this DateTime dt, DateTimeKind datetimeKind)
		{
			// Milliseconds and smaller ticks are dropped, so 10:15:30.789 becomes 10:15:30.000,
			// and the kind is replaced by the given one.
			return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, datetimeKind);
		}
	}
}
