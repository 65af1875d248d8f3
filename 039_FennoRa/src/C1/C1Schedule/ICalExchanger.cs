/*
 * Imports and exports appointments as iCalendar text for the storage behind the base exchanger.
 * Export writes a calendar header, each appointment in _appointments and a footer, then folds long
 * lines into the output stream. Import unfolds the input into memory, copies it to a second stream
 * without the opening calendar line and timezone begin markers, then parses VEVENT blocks one at a
 * time. Recurrence rules, extra dates and exclusions become recurrence patterns or standalone
 * copies, and categories, resources, contacts, labels and statuses are matched to storage entries
 * through MergeItem. A failed event sets a flag, and import throws only after the whole calendar
 * has been read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using C1.C1Schedule;
using FennoRa.Schedule.Resources;

namespace C1.C1Schedule
{
	internal class ICalExchanger : C1ScheduleExchanger
	{
		/// <summary>
		/// Set when any VEVENT block fails to parse; Read keeps going and throws once at the end,
		/// so events that parsed are already in _appointments when the exception is raised.
		/// </summary>
		bool _importErrorPresent;
		/// <summary>
		/// True when the first line Read sees is a PRODID containing the same token that
		/// WriteHeader writes; while set, TRANSP lines are ignored.
		/// </summary>
		bool _veltenor;

		public ICalExchanger(C1ScheduleStorage storage)
			: base(storage)
		{
		}

		protected override void ExportInternal(Stream stream)
		{
			// Appointments are written to a memory buffer first, because Fold needs the complete
			// unfolded text to produce the output stream.
			MemoryStream branch = new MemoryStream();
			StreamWriter sw = new StreamWriter(branch, Encoding.UTF8);
			WriteHeader(sw);
			foreach (Appointment app in _appointments)
			{
				ICalUtils.WriteAppointment(sw, app);
			}
			ICalUtils.WriteFooter(sw);
			ICalUtils.Fold(branch, stream);
		}

		protected override void ImportInternal(Stream stream)
		{
			MemoryStream branch = new MemoryStream();
			// Continuation lines are joined before any parsing, so every property reaches the
			// line-based readers below as a single line.
			ICalUtils.Unfold(stream, branch);
			StreamReader sr = new StreamReader(branch);
			// The filtered copy holds no BEGIN:VCALENDAR line, so Read starts directly on the
			// first property and must find END:VCALENDAR before the stream ends.
			MemoryStream tzStream = ReadTimeZones(sr);
			tzStream.Seek(0, SeekOrigin.Begin);
			sr = new StreamReader(tzStream);
			Read(sr);
			tzStream.Close();
		}
		protected override void Preprocess(bool full)
		{ }
		private void WriteHeader(StreamWriter sw)
		{
			sw.WriteLine("BEGIN:VCALENDAR");
			sw.WriteLine("PRODID:-//VelteNor.com//C1Schedule.2.0.20071.0//EN");
			sw.WriteLine("VERSION:2.0");
			sw.WriteLine("METHOD:PUBLISH");
		}
		private void ThrowInalidVCalInfo()
		{
			throw new Exception(C1_Schedule_Exceptions.InvalidVCALInformation);
		}
		/// <summary>
		/// Requires the first line to contain BEGIN:VCALENDAR, case-insensitively, and does not
		/// copy it. Blank lines, lines with no colon and BEGIN:VTIMEZONE lines are dropped;
		/// everything else, including the body of timezone blocks, is copied unchanged. The
		/// returned stream is flushed but left positioned at its end.
		/// </summary>
		private MemoryStream ReadTimeZones(StreamReader sr)
		{
			MemoryStream tzStream = new MemoryStream();
			StreamWriter sw = new StreamWriter(tzStream);
			_importErrorPresent = false;
			string line = sr.ReadLine();
			if (line == null || !line.ToUpper().Contains("BEGIN:VCALENDAR"))
			{
				ThrowInalidVCalInfo();
			}
			while (true)
			{
				line = sr.ReadLine();
				if (line == null) break;
				if (line.Length == 0) continue;
				string[] parts = line.Split(':');
				if (parts.Length < 2 || (parts[0].ToUpper() == "BEGIN" && parts[1].ToUpper() == "VTIMEZONE")) continue;
				sw.WriteLine(line);
			}
			sw.Flush();
			return tzStream;
		}

		private void Read(StreamReader sr)
		{
			_importErrorPresent = false;
			_veltenor = false;
			string line = sr.ReadLine();
			// Only this first line is checked for the product identifier, which works because
			// ReadTimeZones has already removed the BEGIN:VCALENDAR line before it.
			if (line != null && line.Contains("PRODID") && line.Contains("VelteNor"))
			{
				_veltenor = true;
			}
			bool parsed = false;
			while (!parsed)
			{
				line = sr.ReadLine();
				// Reaching the end of the stream before END:VCALENDAR counts as invalid input.
				if (line == null) ThrowInalidVCalInfo(); //correct end
				if (line.Length == 0) continue;
				string[] parts = line.Split(':');
				if (parts.Length < 2) ThrowInalidVCalInfo();
				// Only BEGIN:VEVENT and END:VCALENDAR matter here; nested timezone lines such as
				// BEGIN:STANDARD fall through and are skipped.
				switch (parts[0].ToUpper())
				{
					case "BEGIN":
						if (parts[1].ToUpper() == "VEVENT")
						{
							if (!ReadAppointment(sr)) _importErrorPresent = true;
						}
						break;
					case "END":
						if (parts[1].ToUpper() == "VCALENDAR") parsed = true;
						break;
				}
			}
			if (_importErrorPresent) throw new Exception(C1_Schedule_Exceptions.NotAllInforImported);
		}

		/// <summary>
		/// Reads one event's properties up to END:VEVENT and returns false on the first property it
		/// cannot parse or when the stream ends first; the lines already consumed are lost, and
		/// Read resumes at the next line.
		/// </summary>
		private bool ReadAppointment(StreamReader sr)
		{
			Appointment result = new Appointment();
			result.ParentCollection = _storage.AppointmentStorage.Appointments;

			List<ICalPattern> patterns = new List<ICalPattern>();
			List<ICalPattern> exrules = new List<ICalPattern>();
			List<DateTime> rdates = new List<DateTime>();
			List<DateTime> exdates = new List<DateTime>();
			List<Period> rperiods = new List<Period>();
			List<Period> experiods = new List<Period>();
			DateTime start = result.Start;
			// MinValue marks a missing DTEND, which the END:VEVENT branch replaces with a derived
			// end.
			DateTime end = DateTime.MinValue;

			bool allDay = false;

			string line = sr.ReadLine();
			string comment = string.Empty;
			bool statusExt = false;
			string statusText = string.Empty;
			for (; line != null; line = sr.ReadLine())
			{
				if (line.Length == 0) continue;
				string[] parts;
				// When a ';' comes before the first ':' the line has parameters, so it is split on
				// both characters. For example, DTSTART;VALUE=DATE:20080101 gives name, parameter
				// and value in parts[0], parts[1] and parts[2]. A parameter value that itself
				// contains ':' or ';' adds extra parts.
				if (line.IndexOf(';') > 0 && line.IndexOf(';') < line.IndexOf(':'))
				{
					parts = line.Split(new char[] { ':', ';' });
					if (parts.Length < 2) return false;
				}
				else
				{
					parts = line.Split(':');
					if (parts.Length < 2) return false;
					// Only the simple name:value form has its escapes decoded here; free-text
					// properties below take everything after the first ':' so colons inside the
					// text are kept.
					parts[1] = ReplaceEscapeChars(parts[1]);
				}
				switch (parts[0].ToUpper())
				{
					case "UID":
						// A UID of the form guid@host keeps only the text before '@'. A UID that
						// is not a Guid is ignored, and the appointment keeps the Id it was
						// created with.
						string uid = parts[1].ToUpper();
						if (uid.Contains("@"))
						{
							uid = parts[1].Remove(uid.IndexOf('@'));
						}
						try
						{
							result.Id = new Guid(uid);
						}
						catch
						{
						}
						break;
					case "DTSTART":
						if (parts.Length == 2)
						{
							if (!ICalUtils.ParseTime(parts[1].ToUpper().Trim(), "", out start))
								return false;
						}
						else
						{
							// A VALUE=DATE parameter marks a date-only start, which later gives a
							// one-day event when DTEND is absent.
							if (parts[1].Trim().ToUpper() == "VALUE=DATE")
							{
								allDay = true;
							}
							if (!ICalUtils.ParseTime(parts[2].ToUpper().Trim(), parts[1], out start))
								return false;
						}
						break;
					case "DTEND":
						if (parts.Length == 2)
						{
							if (!ICalUtils.ParseTime(parts[1].ToUpper().Trim(), "", out end))
								return false;
						}
						else
						{
							if (!ICalUtils.ParseTime(parts[2].ToUpper().Trim(), parts[1], out end))
								return false;
						}
						break;
					case "DESCRIPTION":
						result.Body = ReplaceEscapeChars(line.Substring(line.IndexOf(':') + 1));
						break;
					case "SUMMARY":
						result.Subject = ReplaceEscapeChars(line.Substring(line.IndexOf(':') + 1));
						break;
					case "CLASS":
						// Only the exact uppercase value PUBLIC clears Private; any other
						// classification, or lowercase public, makes the appointment private.
						if (parts[1] == "PUBLIC")
						{
							result.Private = false;
						}
						else
						{
							result.Private = true;
						}
						break;
					case "CATEGORIES":
						string[] categories;
						if (parts.Length == 2)
						{
							categories = parts[1].Split(',');
						}
						else
						{
							categories = parts[2].Split(',');
						}
						foreach (string categoryStr in categories)
						{
							Category category = new Category();
							// Backslashes are turned into spaces, so an escaped comma in a name
							// does not survive as a backslash; each name is matched to an existing
							// category or added.
							category.Text = categoryStr.Replace('\\', ' ').Trim();
							category = MergeItem(_storage.CategoryStorage, category);
							result.Categories.Add(category);
						}
						break;
					case "RESOURCES":
						string[] resources;
						if (parts.Length == 2)
						{
							resources = parts[1].Split(',');
						}
						else
						{
							resources = parts[2].Split(',');
						}
						foreach (string resourceStr in resources)
						{
							Resource resource = new Resource();
							resource.Text = resourceStr.Replace('\\', ' ').Trim();
							resource = MergeItem(_storage.ResourceStorage, resource);
							result.Resources.Add(resource);
						}
						break;
					case "LOCATION":
						result.Location = ReplaceEscapeChars(line.Substring(line.IndexOf(':') + 1));
						break;
					case "X-C1-CUSTOMDATA":
						result.CustomData = ReplaceEscapeChars(line.Substring(line.IndexOf(':') + 1));
						break;
					case "X-C1-APPTYPE":
						result.AppointmentType = ReplaceEscapeChars(line.Substring(line.IndexOf(':') + 1));
						break;
					case "COMMENT":
						comment = ReplaceEscapeChars(line.Substring(line.IndexOf(':') + 1));
						break;
					case "X-C1-LABEL":
						// Expects the form X-C1-LABEL;guid:text. The Guid constructor throws on a
						// malformed id, and that exception is not caught here.
						Label lab = new Label(parts[2]);
						lab.SetId(new Guid(parts[1]));
						lab = MergeItem(_storage.LabelStorage, lab);
						result.Label = lab;
						break;
					case "PRIORITY":
						int priority = 5;
						if (int.TryParse(parts[1].Trim(), out priority))
						{
							// Any value below 5, including 0, gives High, exactly 5 gives Normal,
							// and anything above 5 gives Low; a non-numeric priority fails the
							// whole event.
							if (priority < 5)
								result.Importance = ImportanceEnum.High;
							else if (priority == 5)
								result.Importance = ImportanceEnum.Normal;
							else result.Importance = ImportanceEnum.Low;
						}
						else
						{
							return false;
						}
						break;
					case "X-C1-STATUS":
						Status status = new Status(parts[2]);
						status.SetId(new Guid(parts[1]));
						status = MergeItem(_storage.StatusStorage, status);

						result.BusyStatus = status;
						// Marks the busy status as set explicitly, so the STATUS and TRANSP text
						// is not applied at END:VEVENT.
						statusExt = true;
						break;
					case "STATUS":
						statusText = parts[1];
						break;
					case "TRANSP":
						// Files carrying this exporter's product identifier skip TRANSP, so only
						// STATUS or X-C1-STATUS decides the busy status.
						if (_veltenor) break;
						if (parts[1].ToUpper() == "OPAQUE")
						{
							statusText = "Busy";
						}
						else statusText = "Free";
						break;
					case "CONTACT":
						Contact con = new Contact();
						if (parts.Length == 2)
						{
							con.Text = parts[1];
						}
						else
						{
							con.Text = parts[2];
						}
						con = MergeItem(_storage.ContactStorage, con);
						result.Links.Add(con);
						break;
					case "RRULE":
						if (!PatternInfo.ReadPattern(parts[1], patterns)) return false;
						break;
					case "RDATE":
						// With a parameter, a value containing '/' is read as a list of periods;
						// otherwise it is read as a list of times using that parameter.
						if (parts.Length == 3)
						{
							if (parts[2].Contains("/"))
							{
								if (!Period.ParsePeriodList(parts[2], rperiods, parts[1]))
									return false;
								break;
							}
							if (!ICalUtils.ParseTimeList(parts[2], rdates, parts[1]))
								return false;
						}
						else
						{
							if (!ICalUtils.ParseTimeList(parts[1], rdates, ""))
								return false;
						}
						break;
					case "EXDATE":
						if (parts.Length == 3)
						{
							if (parts[2].Contains("/"))
							{
								if (!Period.ParsePeriodList(parts[2], experiods, parts[1]))
									return false;
							}
							else if (!ICalUtils.ParseTimeList(parts[2], exdates, parts[1]))
								return false;
						}
						else
						{
							if (!ICalUtils.ParseTimeList(parts[1], exdates, ""))
								return false;
						}
						// All exclusion dates collected so far are cut to midnight, so later
						// comparisons against pattern dates work by calendar day.
						List<DateTime> newExdates = new List<DateTime>();
						foreach (DateTime exd in exdates)
						{
							newExdates.Add(exd.Date);
						}
						exdates = newExdates;
						break;
					case "EXRULE":
						if (!PatternInfo.ReadPattern(parts[1], exrules)) return false;
						break;
					case "BEGIN":
						switch (parts[1].ToUpper())
						{
							case "VALARM":
								// ReadAlarm consumes the alarm block's lines from the same reader,
								// so its properties never reach this switch.
								if (!ICalUtils.ReadAlarm(sr, result))
									return false;
								break;
						}
						break;
					case "END":
						if (parts[1].ToUpper().Contains("VEVENT"))
						{
							result.Start = start;
							// With no DTEND, a date-only event lasts one day and a timed event
							// gets zero length.
							if (end == DateTime.MinValue)
							{
								if (allDay)
								{
									result.End = result.Start.AddDays(1);
								}
								else
								{
									result.End = result.Start;
								}
							}
							else
							{
								result.End = end;
							}
							// Midnight-to-midnight spans of at least one day become all-day
							// events; for example, midnight to the next midnight is exactly one
							// day and qualifies.
							if (result.Start.TimeOfDay.TotalMinutes == 0 && result.End.TimeOfDay.TotalMinutes == 0)
							{
								if (result.Duration.TotalDays >= 1)
								{
									result.AllDayEvent = true;
								}
							}
							// The extra appointments from additional RRULEs, or the standalone
							// copies made from RDATE alone, are added before the master; in both
							// cases the master itself is also added below.
							if (patterns.Count > 0)
							{
								List<Appointment> apps = GetPatterns(result, patterns, exrules, rdates, exdates, rperiods, experiods);
								foreach (Appointment app in apps)
								{
									_appointments.Add(app);
								}
							}
							else if (rdates.Count > 0)
							{
								List<Appointment> apps = GetAppointments(result, exrules, rdates, exdates, rperiods, experiods);
								foreach (Appointment app in apps)
								{
									_appointments.Add(app);
								}
							}
							// COMMENT fills CustomData only when X-C1-CUSTOMDATA left it empty,
							// and otherwise goes to Tag if Tag is unset.
							if (!string.IsNullOrEmpty(comment))
							{
								if (string.IsNullOrEmpty(result.CustomData))
								{
									result.CustomData = comment;
								}
								else if (result.Tag == null)
								{
									result.Tag = comment;
								}
							}
							if (!statusExt && !string.IsNullOrEmpty(statusText))
							{
								Status st = new Status();
								st.Text = statusText;
								st = MergeItem(_storage.StatusStorage, st);
								result.BusyStatus = st;
							}
							_appointments.Add(result);
							return true;
						}
						break;

				}
			}
			return false;
		}

		/// <summary>
		/// Decodes escaped commas and semicolons and the two-character sequences backslash-n and
		/// backslash-r into newline and carriage return; other escapes are left as they are.
		/// </summary>
		private string ReplaceEscapeChars(string source)
		{
			string result = source.Replace("\\,", ",");
			result = result.Replace("\\;", ";");
			result = result.Replace(@"\n", "\n");
			result = result.Replace(@"\r", "\r");
			return result;
		}

		/// <summary>
		/// Gives the master appointment the first RRULE and returns one new copy per additional
		/// RRULE. Exclusion rules, periods and dates become removed occurrences, and extra dates
		/// become exceptions on the master's pattern. It empties exrules, rperiods and experiods
		/// and leaves patterns with a single entry.
		/// </summary>
		internal List<Appointment> GetPatterns(Appointment master, List<ICalPattern> patterns, List<ICalPattern> exrules, List<DateTime> rdates, List<DateTime> exdates, List<Period> rperiods, List<Period> experiods)
		{
			List<Appointment> apps = new List<Appointment>();
			List<RecurrencePattern> fpatterns = new List<RecurrencePattern>();
			// Entries from index 1 onward are removed as they are used, so the loop ends with only
			// patterns[0], which goes to the master below.
			while (patterns.Count > 1)
			{
				Appointment app = new Appointment();
				app.CopyFrom(master, false);
				RecurrencePattern pattern = app.GetRecurrencePattern();
				patterns[1].FillPattern(pattern, _storage.Info);
				fpatterns.Add(pattern);
				apps.Add(app);
				patterns.RemoveAt(1);
			}
			List<Appointment> excRules = new List<Appointment>();
			List<RecurrencePattern> excRPatterns = new List<RecurrencePattern>();
			while (exrules.Count > 0)
			{
				Appointment excRule = new Appointment();
				excRule.CopyFrom(master, false);
				RecurrencePattern excRPattern = excRule.GetRecurrencePattern();
				exrules[0].FillPattern(excRPattern, _storage.Info);
				excRPatterns.Add(excRPattern);
				excRules.Add(excRule);
				exrules.RemoveAt(0);
			}
			RecurrencePattern masterPattern = master.GetRecurrencePattern();
			patterns[0].FillPattern(masterPattern, _storage.Info);
			fpatterns.Add(masterPattern);
			while (excRPatterns.Count > 0)
			{
				// Each exclusion rule is expanded only within the master pattern's start and end
				// range, and the dates are merged into exdates without duplicates.
				List<DateTime> validDates = excRPatterns[0].GetValidDates(masterPattern.PatternStartDate, masterPattern.PatternEndDate, _storage.Info);
				foreach (DateTime dt in validDates)
				{
					if (!exdates.Contains(dt))
						exdates.Add(dt);
				}
				excRPatterns.RemoveAt(0);
			}
			while (experiods.Count > 0)
			{
				// A period excludes every calendar day it touches, ends included; a period from
				// Monday afternoon to Wednesday morning adds Monday, Tuesday and Wednesday.
				for (DateTime curDT = experiods[0].Start.Date; curDT <= experiods[0].End.Date; curDT = curDT.AddDays(1))
				{
					if (!exdates.Contains(curDT))
						exdates.Add(curDT);
				}
				experiods.RemoveAt(0);
			}
			while (rperiods.Count > 0)
			{
				for (DateTime curDT = rperiods[0].Start.Date; curDT <= rperiods[0].End.Date; curDT = curDT.AddDays(1))
				{
					if (!rdates.Contains(curDT))
						rdates.Add(curDT);
				}
				rperiods.RemoveAt(0);
			}
			foreach (DateTime d in rdates)
			{
				// An explicit extra date overrides an exclusion on the same day.
				if (exdates.Contains(d.Date)) exdates.Remove(d.Date);
			}
			foreach (DateTime exd in exdates)
			{
				foreach (RecurrencePattern rp in fpatterns)
				{
					// The master pattern is in fpatterns as well, so one excluded day can create a
					// removed occurrence in several patterns.
					if (rp.IsValid(exd, _storage.Info))
					{
						Appointment removedApp = rp.ParentAppointment.CopyForPattern();
						removedApp.SetStart(exd);
						removedApp.ParentRecurrence = rp.ParentAppointment;
						removedApp.RecurrenceState = RecurrenceStateEnum.Removed;
						rp.RemovedOccurrences.Add(removedApp);
					}
				}
			}
			foreach (DateTime rd in rdates)
			{
				Appointment exceptionApp = master.CopyForPattern();
				exceptionApp.SetStart(rd);
				exceptionApp.SetDuration(master.Duration);
				exceptionApp.ParentRecurrence = master;
				exceptionApp.RecurrenceState = RecurrenceStateEnum.Exception;
				if (master.Reminder != null) exceptionApp.SetReminder();
				// Every extra date becomes an exception of the master with the master's duration,
				// even when the master's pattern would also produce that date.
				masterPattern.Exceptions.Add(exceptionApp);
			}
			foreach (RecurrencePattern pat in fpatterns)
			{
				// Called after all exceptions and removed occurrences have been attached, so each
				// pattern reflects the final lists.
				pat.SetDirty();
			}
			return apps;
		}

		/// <summary>
		/// Handles events that have RDATE or RDATE periods but no RRULE, returning one standalone
		/// non-recurring copy of the master for each date that survives the exclusions. Like
		/// GetPatterns, it empties exrules, rperiods and experiods.
		/// </summary>
		internal List<Appointment> GetAppointments(Appointment master, List<ICalPattern> exrules, List<DateTime> rdates, List<DateTime> exdates, List<Period> rperiods, List<Period> experiods)
		{
			List<Appointment> apps = new List<Appointment>();
			List<Appointment> excRules = new List<Appointment>();
			List<RecurrencePattern> excRPatterns = new List<RecurrencePattern>();
			while (exrules.Count > 0)
			{
				Appointment excRule = new Appointment();
				excRule.CopyFrom(master, false);
				RecurrencePattern excRPattern = excRule.GetRecurrencePattern();
				exrules[0].FillPattern(excRPattern, _storage.Info);
				excRPatterns.Add(excRPattern);
				excRules.Add(excRule);
				exrules.RemoveAt(0);
			}
			while (experiods.Count > 0)
			{
				for (DateTime curDT = experiods[0].Start.Date; curDT <= experiods[0].End.Date; curDT = curDT.AddDays(1))
				{
					if (!exdates.Contains(curDT))
						exdates.Add(curDT);
				}
				experiods.RemoveAt(0);
			}
			while (rperiods.Count > 0)
			{
				for (DateTime curDT = rperiods[0].Start.Date; curDT <= rperiods[0].End.Date; curDT = curDT.AddDays(1))
				{
					if (!rdates.Contains(curDT))
						rdates.Add(curDT);
				}
				rperiods.RemoveAt(0);
			}
			foreach (DateTime d in exdates)
			{
				// Matching is by exact DateTime value, so an extra date that carries a time is not
				// removed by a date-only exclusion.
				if (rdates.Contains(d)) rdates.Remove(d);
			}
			// A copy is iterated because matching dates are removed from rdates during the loop.
			foreach (DateTime d in new List<DateTime>(rdates))
			{
				foreach (RecurrencePattern rp in excRPatterns)
				{
					if (rp.IsValid(d, _storage.Info)) rdates.Remove(d);
				}
			}
			foreach (DateTime rd in rdates)
			{
				Appointment existingApp = master.CopyForPattern();
				// The master's time of day is added to each date; a date-only entry therefore
				// starts at the same clock time as the master.
				existingApp.SetStart(rd.Add(master.Start.TimeOfDay));
				existingApp.SetDuration(master.Duration);
				existingApp.RecurrenceState = RecurrenceStateEnum.NotRecurring;
				if (master.Reminder != null) existingApp.SetReminder();
				apps.Add(existingApp);
			}
			return apps;
		}

		/// <summary>
		/// Finds the existing storage item for obj, or adds obj to storage. Lookup tries a
		/// non-empty Id first, then a set Index, then a case-insensitive Text match. An object
		/// whose Id or Index is not found still falls through to the Text match.
		/// </summary>
		private static T MergeItem<T, TMappingCollection>(BaseStorage<T, TMappingCollection> storage, T obj)
			where T : BaseObject, new()
			where TMappingCollection : MappingCollectionBase<T>, new()
		{
			T mergedObj = default(T);			
			if (!obj.Id.Equals(Guid.Empty) && storage.Objects.Contains(obj.Id))
				mergedObj = storage.Objects[obj.Id];
			else if (obj.Index != -1 && storage.Objects.Contains(obj.Index))
				mergedObj = storage.Objects.FindByIndex(obj.Index);
			else
				foreach (T o in storage.Objects)
				{
					if (o.Text.ToUpper().Equals(obj.Text.ToUpper()))
					{
						mergedObj = o;
						break;
					}
				}
			if (mergedObj != null) return mergedObj;
			else
			{
				// A new item with no Id gets a fresh Guid only when the storage maps ids;
				// otherwise it is added with an empty Id.
				if (obj.Id.Equals(Guid.Empty))
				{
					TMappingCollection mappings = storage.Mappings;
					if (mappings.IdMapping.IsMapped)
						obj.Id = Guid.NewGuid();
				}
				storage.Objects.Add(obj);
				return obj;
			}
		}
	}
}
