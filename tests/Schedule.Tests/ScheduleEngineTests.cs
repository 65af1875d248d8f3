/*
 * Checks the scheduling engine end to end: a weekly series expanded into occurrences, one removed
 * and one moved into an exception, reminders firing and being dismissed, appointments kept in step
 * with a bound DataTable, C1BindingSource, and export and import in iCal and XML. NextMonday and
 * Weekly set up a Monday-and-Wednesday 9:00 series some weeks ahead, so every date in the asserts
 * is an offset from that Monday. Each test makes its own storage; only the binding test puts two
 * storages on one table.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using C1.C1Schedule;
using FennoRa.Data;
using Xunit;

namespace Schedule.Tests
{
    public class ScheduleEngineTests
    {
        // a Monday a few weeks ahead, inside the calendar's default range of dates
        private static DateTime NextMonday()
        {
            // starts two weeks ahead and steps forward to a Monday, so the result is 14 to 20 days
            // away; from a Wednesday, today plus 14 is a Wednesday and the loop stops five days
            // later
            DateTime date = DateTime.Today.AddDays(14);
            while (date.DayOfWeek != DayOfWeek.Monday)
                date = date.AddDays(1);
            return date;
        }

        /// <summary>
        /// a one-hour appointment at 9:00 whose pattern repeats weekly on Monday and Wednesday;
        /// changing the pattern taken from the appointment makes it recurring
        /// </summary>
        private static Appointment Weekly(DateTime monday, string subject)
        {
            Appointment app = new Appointment(monday.AddHours(9), TimeSpan.FromHours(1)) { Subject = subject };
            RecurrencePattern pattern = app.GetRecurrencePattern();
            pattern.RecurrenceType = RecurrenceTypeEnum.Weekly;
            pattern.DayOfWeekMask = WeekDaysEnum.Monday | WeekDaysEnum.Wednesday;
            return app;
        }

        [Fact]
        public void WeeklyRecurrenceExpandsOverAMonthWithoutItsRemovedOccurrenceAndWithItsException()
        {
            C1ScheduleStorage storage = new C1ScheduleStorage();
            AppointmentCollection apps = storage.AppointmentStorage.Appointments;
            DateTime monday = NextMonday();
            Appointment master = Weekly(monday, "Standup");
            apps.Add(master);

            // four weeks from the first Monday hold a Monday and a Wednesday each, 8 occurrences;
            // the asserts show the Monday at day 28 is not among them
            AppointmentList month = apps.GetOccurrences(monday, monday.AddDays(28));
            Assert.Equal(8, month.Count);
            DateTime[] expected = Enumerable.Range(0, 4).SelectMany(w => new[] { monday.AddDays(7 * w), monday.AddDays(7 * w + 2) }).ToArray();
            Assert.Equal(expected, month.Select(a => a.Start.Date).OrderBy(d => d).ToArray());
            Assert.All(month, a =>
            {
                Assert.Equal(RecurrenceStateEnum.Occurrence, a.RecurrenceState);
                Assert.Same(master, a.ParentRecurrence);
                Assert.Equal(9, a.Start.Hour);
                Assert.Equal(TimeSpan.FromHours(1), a.Duration);
            });
            // the Wednesday of the second week, day 9, is one of the storage's bolded dates
            Assert.Contains(monday.AddDays(9), storage.Days._boldedDates.Items);

            // the second Wednesday is removed from the series
            Appointment removed = month.Single(a => a.Start.Date == monday.AddDays(9));
            // deleting an occurrence marks it Removed, adds it to the pattern's removed
            // occurrences and unbolds its date
            removed.Delete();
            Assert.Equal(RecurrenceStateEnum.Removed, removed.RecurrenceState);
            Assert.Contains(removed, master.GetRecurrencePattern().RemovedOccurrences);
            Assert.DoesNotContain(monday.AddDays(9), storage.Days._boldedDates.Items);

            // the third Monday is moved two hours later: it becomes an exception of the series
            Appointment moved = apps.GetOccurrences(monday.AddDays(14), monday.AddDays(15)).Single();
            moved.BeginEdit();
            moved.Start = moved.Start.AddHours(2);
            moved.EndEdit();
            Assert.Equal(RecurrenceStateEnum.Exception, moved.RecurrenceState);
            Assert.Contains(moved, master.GetRecurrencePattern().Exceptions);

            // 8 less the removed one leaves 7, and with one moved to 11:00, 6 stay at 9:00
            month = apps.GetOccurrences(monday, monday.AddDays(28));
            Assert.Equal(7, month.Count);
            Assert.DoesNotContain(month, a => a.Start.Date == monday.AddDays(9));
            Assert.Equal(11, month.Single(a => a.Start.Date == monday.AddDays(14)).Start.Hour);
            Assert.Equal(6, month.Count(a => a.Start.Hour == 9));
        }

        [Fact]
        public void ReminderComesDueAndDismissTurnsItOff()
        {
            C1ScheduleStorage storage = new C1ScheduleStorage();
            using (ManualResetEvent fired = new ManualResetEvent(false))
            {
                Reminder due = null;
                storage.Reminders.ReminderFire += (s, e) => { due = e.Reminder; fired.Set(); };
                // the reminder is due 15 minutes before the start, so about 400 ms after the
                // appointment is added; WaitOne allows 10 seconds
                Appointment soon = new Appointment(DateTime.Now.AddMinutes(15).AddMilliseconds(400), TimeSpan.FromMinutes(30));
                soon.ReminderTimeBeforeStart = TimeSpan.FromMinutes(15);
                soon.ReminderSet = true;
                // two days ahead with the default lead time, so it must not fire during the wait
                Appointment later = new Appointment(DateTime.Now.AddDays(2), TimeSpan.FromMinutes(30)) { ReminderSet = true };
                storage.AppointmentStorage.Appointments.Add(soon);
                storage.AppointmentStorage.Appointments.Add(later);
                Assert.Equal(2, storage.Reminders.Count);

                Assert.True(fired.WaitOne(10000), "the reminder did not come due");
                Assert.Same(soon, due.ParentAppointment);
                Assert.False(later.Reminder.IsActive);

                // dismissing turns the appointment's reminder off and takes it out of the
                // collection, leaving only the later appointment's
                due.Dismiss();
                Assert.False(soon.ReminderSet);
                Assert.Null(soon.Reminder);
                Assert.Single(storage.Reminders);
            }
        }

        [Fact]
        public void OccurrenceLimitEndsTheSeriesAndAnEndBeforeTheStartIsRefused()
        {
            C1ScheduleStorage storage = new C1ScheduleStorage();
            DateTime monday = NextMonday();
            Appointment master = Weekly(monday, "Course");
            // three occurrences: the first Monday, Wednesday and the next Monday, whose date
            // becomes the pattern's end
            master.GetRecurrencePattern().Occurrences = 3;
            storage.AppointmentStorage.Appointments.Add(master);

            AppointmentList month = storage.AppointmentStorage.Appointments.GetOccurrences(monday, monday.AddDays(28));
            Assert.Equal(new[] { monday, monday.AddDays(2), monday.AddDays(7) }, month.Select(a => a.Start.Date).OrderBy(d => d).ToArray());
            Assert.Equal(monday.AddDays(7), master.GetRecurrencePattern().PatternEndDate);

            Appointment single = new Appointment(monday.AddHours(9), TimeSpan.FromHours(1));
            // an end before the start throws, and the end stays at the start plus an hour
            Assert.Throws<ArgumentException>(() => single.End = monday.AddHours(8));
            Assert.Equal(monday.AddHours(10), single.End);
        }

        /// <summary>
        /// column names match the mappings Bind sets; Properties holds as text what the other
        /// columns do not carry
        /// </summary>
        private static DataTable NewTable()
        {
            DataTable table = new DataTable("Appointments");
            table.Columns.Add("Id", typeof(Guid));
            table.Columns.Add("Subject", typeof(string));
            table.Columns.Add("Start", typeof(DateTime));
            table.Columns.Add("End", typeof(DateTime));
            table.Columns.Add("Properties", typeof(string));
            return table;
        }

        /// <summary>
        /// the mappings name the columns first and the table is attached last; a row already in the
        /// table is then an appointment at once
        /// </summary>
        private static C1ScheduleStorage Bind(DataTable table)
        {
            C1ScheduleStorage storage = new C1ScheduleStorage();
            AppointmentMappingCollection mappings = storage.AppointmentStorage.Mappings;
            mappings.IdMapping.MappingName = "Id";
            mappings.SubjectMapping.MappingName = "Subject";
            mappings.StartMapping.MappingName = "Start";
            mappings.EndMapping.MappingName = "End";
            mappings.AppointmentProperties.MappingName = "Properties";
            storage.AppointmentStorage.DataSource = table;
            return storage;
        }

        [Fact]
        public void AppointmentsLoadFromAndSaveToADataTable()
        {
            DataTable table = NewTable();
            DateTime monday = NextMonday();
            Guid reviewId = Guid.NewGuid();
            // no properties for a plain appointment
            table.Rows.Add(reviewId, "Review", monday.AddHours(14), monday.AddHours(15), null);

            C1ScheduleStorage storage = Bind(table);
            AppointmentCollection apps = storage.AppointmentStorage.Appointments;
            Appointment review = Assert.Single(apps);
            Assert.Equal(reviewId, review.Id);
            Assert.Equal("Review", review.Subject);
            Assert.Equal(monday.AddHours(14), review.Start);
            Assert.Equal(TimeSpan.FromHours(1), review.Duration);

            // a new recurring appointment becomes a row, its recurrence kept in the properties column
            Appointment standup = Weekly(monday, "Standup");
            standup.Location = "Room 1";
            apps.Add(standup);
            Assert.Equal(2, table.Rows.Count);
            DataRow row = table.Rows.Single(r => (Guid)r["Id"] == standup.Id);
            Assert.Equal("Standup", row["Subject"]);
            // the row's End is the start plus the one-hour duration, 10:00
            Assert.Equal(monday.AddHours(10), row["End"]);
            // the recurrence goes into the Properties text, as does the location, which comes back
            // below
            Assert.Contains("RecurrencePattern", (string)row["Properties"]);

            // a change of an appointment reaches its row
            review.Subject = "Design review";
            Assert.Equal("Design review", table.Rows.Single(r => (Guid)r["Id"] == reviewId)["Subject"]);

            // another storage bound to the same table reads both back
            C1ScheduleStorage reloaded = Bind(table);
            AppointmentCollection apps2 = reloaded.AppointmentStorage.Appointments;
            Assert.Equal(2, apps2.Count);
            Appointment standup2 = apps2[standup.Id];
            Assert.True(standup2.IsRecurring);
            Assert.Equal("Room 1", standup2.Location);
            // the series read back from its row expands to the same 8 occurrences over four weeks
            Assert.Equal(8, apps2.GetOccurrences(monday, monday.AddDays(28)).Count(a => a.ParentRecurrence == standup2));
            Assert.Equal("Design review", apps2[reviewId].Subject);

            // a change of a row reaches its appointment
            table.Rows.Single(r => (Guid)r["Id"] == standup.Id)["Subject"] = "Daily standup";
            Assert.Equal("Daily standup", standup2.Subject);

            // a row removed from the table takes its appointment away
            table.Rows.Remove(table.Rows.Single(r => (Guid)r["Id"] == reviewId));
            Assert.Null(apps2[reviewId]);
        }

        [Fact]
        public void BindingSourceTakesAPlainEnumerableAndLeavesAReplacedList()
        {
            // a query result is copied into the source's own list
            C1BindingSource source = new C1BindingSource(new[] { "a", "b", "c" }.Where(s => s != "b"), "");
            Assert.Equal(new object[] { "a", "c" }, source.Cast<object>().ToArray());

            // once another list is bound, changes of the old one raise nothing
            var first = new System.Collections.ObjectModel.ObservableCollection<string> { "a" };
            source.DataSource = first;
            // the second DataSource replaces the first; adding to the first afterwards must raise
            // no ListChanged
            source.DataSource = new System.Collections.ObjectModel.ObservableCollection<string> { "b" };
            int changes = 0;
            source.ListChanged += (s, e) => changes++;
            first.Add("c");
            Assert.Equal(0, changes);
        }

        /// <summary>
        /// an item type whose Contacts member is a list of Contact
        /// </summary>
        public class Owner
        {
            public System.Collections.Generic.List<Contact> Contacts { get; set; }
        }

        [Fact]
        public void BindingSourceOnAnEmptyListAndAMemberOfItsItemsMakesItemsOfThatMember()
        {
            // with no item to read the member from, AddNew still makes a Contact, the element type
            // of the member named by the second argument
            C1BindingSource source = new C1BindingSource(new System.Collections.Generic.List<Owner>(), "Contacts");
            Assert.IsType<Contact>(source.AddNew());
        }

        /// <summary>
        /// the same series and single appointment go through each format
        /// </summary>
        [Theory]
        [InlineData(FileFormatEnum.iCal)]
        [InlineData(FileFormatEnum.XML)]
        public void ExportAndImportKeepTheSeriesWithItsRemovedOccurrenceAndException(FileFormatEnum format)
        {
            C1ScheduleStorage storage = new C1ScheduleStorage();
            DateTime monday = NextMonday();
            Appointment master = Weekly(monday, "Standup");
            // the body holds a semicolon, a character iCal text escapes
            master.Body = "Daily; short";
            storage.AppointmentStorage.Appointments.Add(master);
            Appointment lunch = new Appointment(monday.AddDays(1).AddHours(12), TimeSpan.FromHours(1)) { Subject = "Lunch", Location = "Cafe" };
            storage.AppointmentStorage.Appointments.Add(lunch);
            // the first Wednesday (day 2) is removed and the second Monday (day 7) moved to 11:00
            storage.AppointmentStorage.Appointments.GetOccurrences(monday, monday.AddDays(28))
                .Single(a => a.Start.Date == monday.AddDays(2)).Delete();
            Appointment moved = storage.AppointmentStorage.Appointments.GetOccurrences(monday.AddDays(7), monday.AddDays(8)).Single();
            moved.BeginEdit();
            moved.Start = moved.Start.AddHours(2);
            moved.EndEdit();

            MemoryStream stream = new MemoryStream();
            storage.Export(stream, format);

            C1ScheduleStorage imported = new C1ScheduleStorage();
            // the import reads a new stream over the exported bytes, starting at position 0
            imported.Import(new MemoryStream(stream.ToArray()), format);
            AppointmentCollection apps = imported.AppointmentStorage.Appointments;
            Assert.Equal(2, apps.Count);
            Appointment master2 = apps.Single(a => a.Subject == "Standup");
            Assert.True(master2.IsRecurring);
            Assert.Equal("Daily; short", master2.Body);
            Assert.Equal("Cafe", apps.Single(a => a.Subject == "Lunch").Location);

            // Lunch plus the series' 8 occurrences less the removed one gives 8; of the series' 7,
            // the moved one is at 11:00, leaving 6 at 9:00
            AppointmentList month = apps.GetOccurrences(monday, monday.AddDays(28));
            Assert.Equal(8, month.Count);
            Assert.DoesNotContain(month, a => a.Start.Date == monday.AddDays(2));
            Assert.Equal(6, month.Count(a => a.ParentRecurrence == master2 && a.Start.Hour == 9));
            Assert.Equal(11, month.Single(a => a.ParentRecurrence == master2 && a.Start.Date == monday.AddDays(7)).Start.Hour);
            Assert.Single(master2.GetRecurrencePattern().Exceptions);
        }

        [Fact]
        public void EveryOtherWeekCountsItsWeeksFromTheWeekStartBeforeTheFirstDate()
        {
            C1ScheduleStorage storage = new C1ScheduleStorage();
            storage.Info.WeekStart = DayOfWeek.Monday;
            // NextMonday plus 6 days is a Sunday, the last day of a Monday-based week
            DateTime sunday = NextMonday().AddDays(6);
            Appointment app = new Appointment(sunday.AddHours(9), TimeSpan.FromHours(1));
            RecurrencePattern pattern = app.GetRecurrencePattern();
            pattern.RecurrenceType = RecurrenceTypeEnum.Weekly;
            pattern.Interval = 2;
            pattern.DayOfWeekMask = WeekDaysEnum.Sunday | WeekDaysEnum.Monday;
            storage.AppointmentStorage.Appointments.Add(app);

            // the first week (Monday to Sunday) holds only the start; the next week is skipped
            AppointmentList month = storage.AppointmentStorage.Appointments.GetOccurrences(sunday, sunday.AddDays(29));
            // every other week is skipped: the start on day 0, then Monday day 8 and Sunday day 14
            // in the third week, and days 22 and 28 in the fifth; the 29-day window reaches day 28
            Assert.Equal(new[] { sunday, sunday.AddDays(8), sunday.AddDays(14), sunday.AddDays(22), sunday.AddDays(28) },
                month.Select(a => a.Start.Date).OrderBy(d => d).ToArray());
        }

        [Fact]
        public void ICalDateOnlyEventLastsItsDayAndReminderIsWrittenBeforeTheStart()
        {
            // a VALUE=DATE start with no end or duration
            string ical = "BEGIN:VCALENDAR\r\nPRODID:-//Other//EN\r\nBEGIN:VEVENT\r\nUID:holiday\r\nSUMMARY:Holiday\r\n"
                + "DTSTART;VALUE=DATE:20300610\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n";
            C1ScheduleStorage imported = new C1ScheduleStorage();
            imported.Import(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(ical)), FileFormatEnum.iCal);
            Appointment holiday = Assert.Single(imported.AppointmentStorage.Appointments);
            Assert.Equal(new DateTime(2030, 6, 10), holiday.Start);
            Assert.Equal(TimeSpan.FromDays(1), holiday.Duration);
            Assert.True(holiday.AllDayEvent);

            // RFC 5545: a trigger before the start is a negative duration; reading it back keeps the offset
            C1ScheduleStorage storage = new C1ScheduleStorage();
            Appointment meeting = new Appointment(NextMonday().AddHours(9), TimeSpan.FromHours(1)) { Subject = "Meeting" };
            meeting.ReminderTimeBeforeStart = TimeSpan.FromMinutes(15);
            meeting.ReminderSet = true;
            storage.AppointmentStorage.Appointments.Add(meeting);
            MemoryStream stream = new MemoryStream();
            storage.Export(stream, FileFormatEnum.iCal);
            string text = System.Text.Encoding.UTF8.GetString(stream.ToArray());
            // a 15-minute lead before the start is written as a negative duration
            Assert.Contains("TRIGGER:-PT0H15M0S", text);
            C1ScheduleStorage reloaded = new C1ScheduleStorage();
            reloaded.Import(new MemoryStream(stream.ToArray()), FileFormatEnum.iCal);
            // read back, the trigger gives the same 15 minutes before the start
            Assert.Equal(TimeSpan.FromMinutes(15), Assert.Single(reloaded.AppointmentStorage.Appointments).ReminderTimeBeforeStart);
        }
    }
}
