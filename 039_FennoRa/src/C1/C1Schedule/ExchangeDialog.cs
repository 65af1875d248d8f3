/*
 * Converts schedule data to and from text formats and fires timed appointment actions. ICalUtils
 * is a set of static helpers. They fold and unfold iCalendar lines, format and parse dates and
 * durations, write VEVENT and VALARM blocks to a StreamWriter, and read a VALARM block back into
 * an appointment. XmlExchanger writes the exchanger's lookup lists and appointments as one
 * C1Schedule XML element, then reads them back section by section through subtree readers into the
 * same inherited lists. ActionCollection registers a one-shot thread-pool wait per action, timed
 * to its appointment's start, whose callback raises the appointment collection's custom-action
 * event and then removes the action, which cancels that wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace C1.C1Schedule
{
	internal static class ICalUtils
	{
		/// <summary>
		/// Rewrites each input line so none is longer than 75 characters: a longer line is cut
		/// after 74 characters, and the rest goes on the next line behind one leading space.
		/// Example: a 200-character line becomes 74 characters, then a space plus 73 characters,
		/// then a space plus the last 53. Both streams are rewound first, and the writer is flushed
		/// but not disposed, so outStream stays open and is left positioned after the written text.
		/// </summary>
		internal static void Fold(System.IO.Stream inStream, System.IO.Stream outStream)
		{
			StreamWriter outFile = new StreamWriter(outStream);
			StreamReader inFile = new StreamReader(inStream);
			inStream.Position = 0;
			outStream.Position = 0;
			string line = inFile.ReadLine();

			while (line != null)
			{
				while (line.Length > 75)
				{
					outFile.WriteLine(line.Substring(0, 74));
					line = " " + line.Substring(74);
				}
				outFile.WriteLine(line);
				line = inFile.ReadLine();
			}
			outFile.Flush();
		}
		/// <summary>
		/// Joins folded lines by deleting every CRLF that is followed by a space or a tab, which
		/// glues the continuation text to the line before it; this undoes Fold when Fold's lines
		/// end in CRLF. The whole input is read into one string, and outStream is rewound after
		/// writing so the caller can read the result at once.
		/// </summary>
		internal static void Unfold(System.IO.Stream inStream, System.IO.Stream outStream)
		{
            StreamWriter outFile = new StreamWriter(outStream);
            StreamReader inFile = new StreamReader(inStream);
            inStream.Position = 0;
            outStream.Position = 0;
            string result = inFile.ReadToEnd();
            result = result.Replace("\r\n ", "");
            result = result.Replace("\r\n\t", "");
            outFile.Write(result);
            outFile.Flush();
            outStream.Position = 0;
		}
        /// <summary>
        /// Gets local time-zone ID in Olson format.
        /// </summary>
        internal static string LocalTZID
        {
            get
            {
                // Starts from the local zone's display name, not its Id. Example: "(UTC-08:00)
                // Pacific Time (US & Canada)" loses both bracketed parts and becomes "Pacific
                // Time"; a name containing "Standard Time" is then cut just before that phrase and
                // trimmed.
                string result = TimeZoneInfo.Local.DisplayName;
                // Remove any information in brackets
                while (true)
                {
                    // Each pass removes the text from the first '(' through the first ')',
                    // brackets included, and trims; the loop ends once either bracket is missing.
                    int openParen = result.IndexOf("(");
                    int closeParen = result.IndexOf(")");
                    if (openParen < 0 || closeParen < 0)
                        break;
                    if (closeParen > openParen)
                        result = result.Remove(openParen, closeParen - openParen + 1).Trim();
                }
                if (result.Contains("Standard Time"))
                    result = result.Substring(0, result.IndexOf("Standard Time")).Trim();
                return result;
            }
        }
        internal static void WriteFooter(StreamWriter sw)
        {
            sw.WriteLine("END:VCALENDAR");
            sw.Flush();
        }
        /// <summary>
        /// Escapes commas and semicolons with a backslash and turns CR and LF into the
        /// two-character text sequences \r and \n. Example: "a,b;c" becomes "a\,b\;c", and a CRLF
        /// becomes the four characters \r\n.
        /// </summary>
        internal static string EscapeString(string str)
        {
            string result = str.Replace(",", "\\,");
            result = result.Replace(";", "\\;");
            result = result.Replace("\n", "\\n");
            result = result.Replace("\r", "\\r");
            return result;
        }
        /// <summary>
        /// Builds a duration of the form [-]P[nD]TnHnMnS. A negative value is made positive with
        /// Duration() and marked with a leading '-'. The day part appears only for one day or more,
        /// while hours, minutes and seconds are always written, even as zero. Examples: minus 15
        /// minutes gives "-PT0H15M0S", and 1 day 2 hours gives "P1DT2H0M0S". Milliseconds are
        /// dropped.
        /// </summary>
        internal static string GetDurationString(TimeSpan value)
        {
            string result = "";
            if (value.Duration() != value)
            {
                value = value.Duration();
                result += "-";
            }
            result += "P";
            if (value.TotalDays >= 1)
                result += ((int)value.TotalDays) + "D";
            result += "T" + value.Hours + "H" + value.Minutes + "M" + value.Seconds + "S";
            return result;
        }
        /// <summary>
        /// Returns the parameter and the value together, so callers join it with ';'
        /// (DTSTART;VALUE=DATE:yyyyMMdd) rather than ':'. The time of day is dropped.
        /// </summary>
        internal static string GetDateString(DateTime date)
        {
            return "VALUE=DATE:" + date.ToString("yyyyMMdd");
        }
        /// <summary>
        /// ToUniversalTime treats an Unspecified-kind value as local and leaves a Utc value
        /// unchanged; the trailing Z marks the text as UTC.
        /// </summary>
        internal static string GetUTCDTString(DateTime date)
        {
            DateTime utc = date.ToUniversalTime();
            return GetDTString(utc) + "Z";
        }
        /// <summary>
        /// Produces the basic form yyyyMMddTHHmmss with no zone marker; the caller decides whether
        /// a Z follows.
        /// </summary>
        internal static string GetDTString(DateTime date)
        {
            return date.ToString("yyyyMMdd") + "T" + date.ToString("HHmmss");
        }
        /// <summary>
        /// Reads fixed character positions: year 0-3, month 4-5 and day 6-7. When a T is present it
        /// also reads hour 9-10, minute 11-12 and second 13-14, skipping position 8. A trailing Z
        /// means UTC, and the result is converted to local time; otherwise the digits are taken as
        /// local time. A date-only value gives local midnight. When a number fails to parse, the
        /// method returns false with date left at DateTime.MinValue.
        /// </summary>
        internal static bool ParseTime(string value, string tzid, out DateTime date)
        {
            // Upper-casing first lets a lowercase t or z be recognised.
            value = value.ToUpper().Trim();
            int Year = 0;
            int Month = 0;
            int Day = 0;
            int Hour = 0;
            int Minute = 0;
            int Second = 0;
            date = DateTime.MinValue;

            if (!Int32.TryParse(value.Substring(0, 4), out Year))
                return false;
            if (!Int32.TryParse(value.Substring(4, 2), out Month))
                return false;
            if (!Int32.TryParse(value.Substring(6, 2), out Day))
                return false;
            if (value.Contains("T"))
            {
                if (!Int32.TryParse(value.Substring(9, 2), out Hour))
                    return false;
                if (!Int32.TryParse(value.Substring(11, 2), out Minute))
                    return false;
                // The length check makes a value that stops after the minutes, such as
                // yyyyMMddTHHmm (13 characters), return false instead of defaulting seconds to
                // zero.
                if (value.Length <= 13 || !Int32.TryParse(value.Substring(13, 2), out Second))
                    return false;
            }
            if (value.EndsWith("Z"))
                date = new DateTime(Year, Month, Day, Hour, Minute, Second, DateTimeKind.Utc).ToLocalTime();
            else
                date = new DateTime(Year, Month, Day, Hour, Minute, Second, DateTimeKind.Local);

            return true;
        }
        /// <summary>
        /// Everything up to and including the first 'P' is discarded, so a leading sign is lost:
        /// "-PT15M" parses as plus 15 minutes. Weeks are turned into days and added to any D part,
        /// then the text after the first 'T' is scanned for H, M and S. Example: "P1W2DT3H" gives 9
        /// days and 3 hours. A number that fails to parse leaves its part at zero, and the method
        /// always returns true.
        /// </summary>
        internal static bool ParseDuration(string value, out TimeSpan duration)
        {
            value = value.Trim().ToUpper();
            value = value.Substring(value.IndexOf('P') + 1);
            int Days = 0;
            int Hours = 0;
            int Minutes = 0;
            int Seconds = 0;
            int length = 0;
            int val = 0;

            if (value.Contains("W"))
            {
                length = value.IndexOf('W');
                if (Int32.TryParse(value.Substring(0, length), out val))
                    Days = val * 7;
                value = value.Substring(length + 1);
            }
            if (value.Contains("D"))
            {
                length = value.IndexOf('D');
                if (Int32.TryParse(value.Substring(0, length), out val))
                    Days += val;
                value = value.Substring(length + 1);
            }
            // When there is no 'T', IndexOf gives -1, and the +1 keeps the whole remaining text.
            value = value.Substring(value.IndexOf('T') + 1);
            if (value.Contains("H"))
            {
                length = value.IndexOf('H');
                if (Int32.TryParse(value.Substring(0, length), out val))
                    Hours = val;
                value = value.Substring(length + 1);
            }
            if (value.Contains("M"))
            {
                length = value.IndexOf('M');
                if (Int32.TryParse(value.Substring(0, length), out val))
                    Minutes = val;
                value = value.Substring(length + 1);
            }
            if (value.Contains("S"))
            {
                length = value.IndexOf('S');
                if (Int32.TryParse(value.Substring(0, length), out val))
                    Seconds = val;
            }
            duration = new TimeSpan(Days, Hours, Minutes, Seconds);
            return true;
        }
        /// <summary>
        /// Splits on commas and parses each entry with ParseTime. Entries that parse are added to
        /// list even when others fail, and the result is false if any entry failed.
        /// </summary>
        internal static bool ParseTimeList(string value, List<DateTime> list, string tzid)
        {
            bool result = true;
            string[] values = value.Split(',');
            DateTime date;
            foreach (string entry in values)
            {
                if (ParseTime(entry, tzid, out date))
                    list.Add(date);
                else
                    result = false;
            }
            return result;
        }
        /// <summary>
        /// Writes one VEVENT with its properties in a fixed order: identity and times, text fields,
        /// classification, categories and resources, custom X-C1 values, priority, busy status,
        /// label and contacts. The alarm and recurrence blocks come next, then a DTSTAMP of the
        /// current UTC time. Lines are not folded here.
        /// </summary>
        internal static void WriteAppointment(StreamWriter sw, Appointment app)
        {
            sw.WriteLine("BEGIN:VEVENT");
            // The UID is the appointment Id with a fixed domain suffix, so exporting the same
            // appointment again gives the same UID.
            sw.WriteLine("UID:" + app.Id + "@scheduler.example");
            DateTime Start = app.Start;
            DateTime End = app.End;
            // A recurrence master is written with the pattern's start date combined with the
            // appointment's time of day, and End is recomputed as that start plus Duration, so
            // DTSTART falls on the pattern start date.
            if (app.RecurrenceState == RecurrenceStateEnum.Master)
            {
                DateTime date = app.GetRecurrencePattern().PatternStartDate;
                Start = date.Date.Add(app.Start.TimeOfDay);
                End = Start.Add(app.Duration);
            }
            // All-day events are written as date-only values; other events are converted to UTC
            // with a Z suffix.
            if (app.AllDayEvent)
            {
                sw.WriteLine("DTSTART;" + GetDateString(Start));
                sw.WriteLine("DTEND;" + GetDateString(End));
            }
            else
            {
                sw.WriteLine("DTSTART:" + GetUTCDTString(Start));
                sw.WriteLine("DTEND:" + GetUTCDTString(End));
            }
            sw.WriteLine("SEQUENCE:0");
            if (!String.IsNullOrEmpty(app.Body))
                sw.WriteLine("DESCRIPTION:" + EscapeString(app.Body));
            if (!String.IsNullOrEmpty(app.Subject))
                sw.WriteLine("SUMMARY:" + EscapeString(app.Subject));
            if (app.Private)
                sw.WriteLine("CLASS:PRIVATE");
            else
                sw.WriteLine("CLASS:PUBLIC");
            // Each item is followed by a comma, and the Substring drops the last one; the Count
            // check guarantees at least one comma exists. Example: categories A and B give
            // "CATEGORIES:A,B".
            if (app.Categories.Count > 0)
            {
                String line = "CATEGORIES:";
                foreach (Category category in app.Categories)
                    line += category.Text + ",";
                sw.WriteLine(line.Substring(0, line.Length - 1));
            }
            if (app.Resources.Count > 0)
            {
                String line = "RESOURCES:";
                foreach (Resource resource in app.Resources)
                    line += resource.Text + ",";
                sw.WriteLine(line.Substring(0, line.Length - 1));
            }
            if (!String.IsNullOrEmpty(app.Location))
                sw.WriteLine("LOCATION:" + EscapeString(app.Location));
            if (!String.IsNullOrEmpty(app.CustomData))
                sw.WriteLine("X-C1-CUSTOMDATA:" + EscapeString(app.CustomData));
            if (!String.IsNullOrEmpty(app.AppointmentType))
                sw.WriteLine("X-C1-APPTYPE:" + EscapeString(app.AppointmentType));
            // Importance maps High to 1, Normal to 5 and Low to 9; any other value writes no
            // PRIORITY line.
            switch (app.Importance)
            {
                case ImportanceEnum.High:
                    sw.WriteLine("PRIORITY:" + 1.ToString());
                    break;
                case ImportanceEnum.Low:
                    sw.WriteLine("PRIORITY:" + 9.ToString());
                    break;
                case ImportanceEnum.Normal:
                    sw.WriteLine("PRIORITY:" + 5.ToString());
                    break;
            }
            // TRANSP is OPAQUE only for a Busy status type, and every other status type is written
            // as TRANSPARENT. With no status, neither line is written.
            if (app.BusyStatus != null)
            {
                sw.WriteLine("X-C1-STATUS:" + app.BusyStatus.Id + ":" + BasePersistableObject.GetValidString(app.BusyStatus.Text));
                if (app.BusyStatus.StatusType == StatusTypeEnum.Busy)
                    sw.WriteLine("TRANSP:OPAQUE");
                else
                    sw.WriteLine("TRANSP:TRANSPARENT");
            }
            // The label line is skipped when the label is the collection's none label.
            if (app.Label != null && app.Label.Id != LabelCollection.NoneLabelId)
                sw.WriteLine("X-C1-LABEL:" + app.Label.Id + ":" + BasePersistableObject.GetValidString(app.Label.Text));
            foreach (Contact contact in app.Links)
                sw.WriteLine("CONTACT:" + contact.Text);
            if (app.ReminderSet)
                WriteAlarm(sw, app);
            if (app.IsRecurring)
                PatternInfo.WriteReccurrence(sw, app.GetRecurrencePattern());
            sw.WriteLine("DTSTAMP:" + GetUTCDTString(DateTime.UtcNow));
            sw.WriteLine("END:VEVENT");
        }
        /// <summary>
        /// An audio reminder writes only ACTION:AUDIO; otherwise a display reminder carries the
        /// subject as its text. The trigger is the negated reminder lead time, so 15 minutes before
        /// start becomes "-PT0H15M0S".
        /// </summary>
        internal static void WriteAlarm(StreamWriter sw, Appointment app)
        {
            sw.WriteLine("BEGIN:VALARM");
            if (app.ReminderPlaySound)
                sw.WriteLine("ACTION:AUDIO");
            else
            {
                sw.WriteLine("ACTION:DISPLAY");
                sw.WriteLine("DESCRIPTION:" + app.Subject);
            }
            sw.WriteLine("TRIGGER:" + GetDurationString(-app.ReminderTimeBeforeStart));
            sw.WriteLine("END:VALARM");
        }
        /// <summary>
        /// Turns the reminder on first, then reads lines until END:VALARM and returns true there.
        /// It returns false at end of stream or on a non-empty line without a colon. Keys are
        /// matched case-insensitively, and only the text between the first and second colon is used
        /// as the value. A key carrying parameters, such as TRIGGER;RELATED=START, matches no case
        /// and is ignored.
        /// </summary>
        internal static bool ReadAlarm(StreamReader sr, Appointment app)
        {
            app.SetReminder();
            string line = sr.ReadLine();
            while (line != null)
            {
                if (line.Length == 0)
                {
                    line = sr.ReadLine();
                    continue;
                }
                string[] keyValue = line.Split(':');
                if (keyValue.Length < 2)
                    return false;
                switch (keyValue[0].ToUpper())
                {
                    case ("ACTION"):
                        {
                            if (keyValue[1].ToUpper().Contains("AUDIO"))
                                app.ReminderPlaySound = true;
                            break;
                        }
                    case ("TRIGGER"):
                        {
                            TimeSpan duration;
                            // ParseDuration drops the sign, so the "-PT0H15M0S" written by
                            // WriteAlarm reads back as a 15-minute lead time, the value it was
                            // written from.
                            ParseDuration(keyValue[1], out duration);
                            app.ReminderTimeBeforeStart = duration;
                            break;
                        }
                    case ("END"):
                        {
                            if (keyValue[1].ToUpper().Contains("VALARM"))
                                return true;
                            break;
                        }
                    default:
                        break;
                }
                line = sr.ReadLine();
            }
            return false;
        }
    }

    internal class XmlExchanger : C1ScheduleExchanger
    {
        #region ** fields
		#region ** static fields
		/// <summary>
		/// Shared by every instance and set once by the static constructor.
		/// </summary>
		internal static System.Xml.XmlWriterSettings _writerSettings;
		internal static System.Xml.XmlReaderSettings _readerSettings;
		#endregion//static fields
        #endregion//fields

        #region ** class ctor

        /// <summary>
        /// Returns the text content of the element the reader is on and moves past that text,
        /// usually onto the element's end tag. An empty element, an element whose first child is
        /// not text, or a reader that is not interactive gives an empty string. If the reader
        /// already sits on a text node, that text is returned directly.
        /// </summary>
        public static string ReadStringValue(System.Xml.XmlReader reader)
        {
			if (reader.ReadState != System.Xml.ReadState.Interactive)
				return string.Empty;
			if (reader.NodeType == System.Xml.XmlNodeType.Element)
			{
				if (reader.IsEmptyElement || !reader.Read() || reader.NodeType == System.Xml.XmlNodeType.EndElement)
					return string.Empty;
			}
			string value = string.Empty;
			if (reader.NodeType == System.Xml.XmlNodeType.Text)
			{
				value = reader.Value;
				reader.Read();
			}
			return value;
        }

        /// <summary>
        /// The writer omits the XML declaration, so the first node an export produces is the
        /// C1Schedule element that ImportInternal expects from its first Read. The reader skips
        /// whitespace, comments and processing instructions, so the import loops, which stop at the
        /// first non-element node, do not end early on formatting.
        /// </summary>
        static XmlExchanger()
        {
            _writerSettings = new System.Xml.XmlWriterSettings();
            _readerSettings = new System.Xml.XmlReaderSettings();
            _writerSettings.OmitXmlDeclaration = true;
            _readerSettings.IgnoreWhitespace = true;
			_readerSettings.IgnoreComments = true;
			_readerSettings.IgnoreProcessingInstructions = true;
        }

		public XmlExchanger(C1ScheduleStorage storage) : base(storage) { }
        #endregion//class ctor

		#region ** overrides
		/// <summary>
		/// Writes the root and the non-empty lookup sections through WriteHeader, then an
		/// Appointments element only when there are appointments, then closes the root in
		/// WriteFooter; an empty list produces no element at all.
		/// </summary>
		protected override void ExportInternal(System.IO.Stream stream)
		{
			using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(stream, _writerSettings))
			{
				WriteHeader(writer);
				if (_appointments.Count > 0)
				{
					writer.WriteStartElement("Appointments");
					foreach (Appointment appointment in _appointments)
						appointment.ToXml(writer);
					writer.WriteEndElement();
				}
				WriteFooter(writer);
			}
        }

		/// <summary>
		/// The first node must be the C1Schedule element, or an exception with the import error
		/// text is thrown. Each child of the root is read through its own subtree reader; disposing
		/// that reader leaves the outer reader on the child's end, so the next Read reaches the
		/// following sibling. The loop ends at the first non-element node, normally the root's end
		/// tag. Sections may come in any order, elements with other names are skipped, and items
		/// are appended to the inherited lists without clearing them.
		/// </summary>
		protected override void ImportInternal(System.IO.Stream stream)
		{
			using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stream, _readerSettings))
			{
				if (!reader.Read() || reader.Name != "C1Schedule")
					throw new System.Exception(FennoRa.Schedule.Resources.C1_Schedule_Exceptions.XmlImportError);
				while (reader.Read() && reader.NodeType == System.Xml.XmlNodeType.Element)
				{
					using (System.Xml.XmlReader nested_reader = reader.ReadSubtree())
					{
						switch (reader.Name)
						{
							case ("Categories"):
								ReadCollection<Category>(nested_reader, _categories);
								break;
							case ("Labels"):
								ReadCollection<Label>(nested_reader, _labels);
								break;
							case ("Resources"):
								ReadCollection<Resource>(nested_reader, _resources);
								break;
							case ("Statuses"):
								ReadCollection<Status>(nested_reader, _statuses);
								break;
							case ("Contacts"):
								ReadCollection<Contact>(nested_reader, _contacts);
								break;
							case ("Owners"):
								ReadCollection<Contact>(nested_reader, _owners);
								break;
							case ("Appointments"):
								ReadAppointmentCollection(nested_reader);
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// The first Read moves the fresh subtree reader onto the section element itself. Each loop
		/// Read then lands on the next child, which is handed to a new T through its own subtree
		/// reader. Every child element becomes an item whatever its name, and the loop stops at the
		/// section's end tag.
		/// </summary>
		private void ReadCollection<T>(System.Xml.XmlReader reader, List<T> list)
			where T : BaseObject, new()
		{
			reader.Read();
			while (reader.Read() && reader.NodeType == System.Xml.XmlNodeType.Element)
			{
				using (System.Xml.XmlReader nested_reader = reader.ReadSubtree())
				{
					T item = new T();
					item.FromXml(nested_reader);
					list.Add(item);
				}
			}
		}
		private void ReadAppointmentCollection(System.Xml.XmlReader reader)
		{
			reader.Read();
			while (reader.Read() && reader.NodeType == System.Xml.XmlNodeType.Element)
			{
				using (System.Xml.XmlReader nested_reader = reader.ReadSubtree())
				{
					Appointment app = new Appointment();
					// ParentCollection is set before FromXml, so the appointment is already linked
					// to the storage's appointment list while its XML is read; the appointment
					// itself is added only to _appointments.
					app.ParentCollection = _storage.AppointmentStorage.Appointments;
					app.FromXml(nested_reader);
					_appointments.Add(app);
				}
			}
		} 
		#endregion//overrides

		#region ** private helpers
		private void WriteHeader(System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement("C1Schedule");
			// The version attribute carries the executing assembly's full name.
			writer.WriteAttributeString("version", System.Reflection.Assembly.GetExecutingAssembly().FullName);
			if (_categories.Count > 0)
			{
				writer.WriteStartElement("Categories");
				foreach (Category category in _categories)
					category.ToXml(writer);
				writer.WriteEndElement();
			}
			if (_labels.Count > 0)
			{
				writer.WriteStartElement("Labels");
				foreach (Label label in _labels)
					label.ToXml(writer);
				writer.WriteEndElement();
			}
			if (_resources.Count > 0)
			{
				writer.WriteStartElement("Resources");
				foreach (Resource resource in _resources)
					resource.ToXml(writer);
				writer.WriteEndElement();
			}
			if (_statuses.Count > 0)
			{
				writer.WriteStartElement("Statuses");
				foreach (Status status in _statuses)
					status.ToXml(writer);
				writer.WriteEndElement();
			}
			if (_contacts.Count > 0)
			{
				writer.WriteStartElement("Contacts");
				foreach (Contact contact in _contacts)
					contact.ToXml(writer);
				writer.WriteEndElement();
			}
			if (_owners.Count > 0)
			{
				writer.WriteStartElement("Owners");
				foreach (Contact owner in _owners)
					owner.ToXml(writer);
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Closes the C1Schedule element opened in WriteHeader and flushes the writer.
		/// </summary>
		private static void WriteFooter(System.Xml.XmlWriter writer)
		{
			writer.WriteEndElement();
			writer.Flush();
		}
		#endregion//private helpers
    }

    /// <summary>
    /// Represents the collection of <see cref="Action"/>'s.
    /// </summary>
    public class ActionCollection : C1ObservableCollection<Action>, IDisposable
    {
        #region ** fields

        /// <summary>
        /// Delegate for WaitProc, created once and reused for every registered wait.
        /// </summary>
        private System.Threading.WaitOrTimerCallback _callBack;
        /// <summary>
        /// One unsignaled event shared by all waits; each registration has a timeout, so its
        /// callback runs when that timeout elapses.
        /// </summary>
        private System.Threading.AutoResetEvent _ev;
        private bool disposed;

        #endregion

        #region ** constructor

        internal ActionCollection()
        {
            _callBack = new System.Threading.WaitOrTimerCallback(WaitProc);
            _ev = new System.Threading.AutoResetEvent(false);
        }

        #endregion

        #region ** overrides

        /// <summary>
        /// See <see cref="System.Collections.ObjectModel.Collection{T}"/>.
        /// </summary>
        protected override void InsertItem(int index, Action item)
        {
            // An action is kept only when it has an appointment, the appointment is not recurring,
            // the action is not already present and the start time is still ahead; otherwise it is
            // dropped without notice.
            Appointment appointment = item.ParentAppointment;
            if (appointment == null)
                return;
            if (!appointment.IsRecurring && !Items.Contains(item))
            {
                DateTime now = DateTime.UtcNow.ToLocalTime();
                if (appointment.Start < now)
                    return;
                // The wait is registered only when the delay fits the Int32 millisecond limit of
                // about 24.8 days. Example: a start 30 days away is 2,592,000,000 ms, above
                // 2,147,483,647, so the action is stored with no wait; UpdateAll re-adds items and
                // recomputes the delay.
                TimeSpan msec = appointment.Start - now;
                if (msec.TotalMilliseconds < Int32.MaxValue)
                    item.Handle = System.Threading.ThreadPool.RegisterWaitForSingleObject(_ev, _callBack, item, msec, true);

                lock (Items) { base.InsertItem(index, item); }
            }
        }
        /// <summary>
        /// See <see cref="System.Collections.ObjectModel.Collection{T}"/>.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            // The item is taken out under the lock, and its pending wait is cancelled after the
            // lock is released; items that never got a handle skip Unregister.
            Action item;
            lock (Items)
            {
                item = Items[index];
                base.RemoveItem(index);
            }
            if (item.Handle != null)
                item.Handle.Unregister(null);
        }
        /// <summary>
        /// See <see cref="System.Collections.ObjectModel.Collection{T}"/>.
        /// </summary>
        protected override void ClearItems()
        {
            // Cancels every pending wait before the items are cleared, all under the same lock
            // used by insert and remove.
            lock (Items)
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    Action item = Items[i];
                    if (item.Handle != null)
                        item.Handle.Unregister(null);
                }
                base.ClearItems();
            }
        }
        #endregion

        #region ** internals

        /// <summary>
        /// Snapshots the items, clears them (cancelling their waits) and adds each back, so
        /// InsertItem recomputes every delay from the current time; items whose appointment has
        /// since started or become recurring are dropped along the way.
        /// </summary>
        internal void UpdateAll()
        {
            List<Action> actions = new List<Action>();
            actions.AddRange(this);
            this.Clear();
            foreach (Action a in actions)
                this.Add(a);
        }

        /// <summary>
        /// Runs on a thread-pool thread when an action's wait completes. The custom-action event is
        /// raised only while the appointment belongs to a collection; the action is removed
        /// afterwards in either case, which also unregisters its handle.
        /// </summary>
        internal void WaitProc(object state, bool timedOut)
        {
            Action action = (Action)state;
            if (action.ParentAppointment != null &&
                action.ParentAppointment.ParentCollection != null)
            {
                action.ParentAppointment.ParentCollection.OnAppointmentCustomAction(action,
                    new CancelAppointmentEventArgs(action.ParentAppointment));
            }
            this.Remove(action);
        }

        #endregion

        #region ** IDisposable

        /// <summary>
        /// See <see cref="IDisposable"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clearing first cancels all registered waits while _ev still exists, and the disposed
        /// flag makes later calls do nothing. With disposing false, only the event is closed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                    Clear();
                _ev.Close();
                _ev = null;
                disposed = true;
            }
        }

        #endregion
    }
}
