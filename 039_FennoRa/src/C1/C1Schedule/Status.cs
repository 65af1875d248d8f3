using System;
using System.Windows.Media;
using FennoRa.Schedule.Resources;

namespace C1.C1Schedule
{
	/// <summary>
	/// Represents the availability shown for the time of an appointment (free, busy, ...).
	/// </summary>
	public class Status : BaseObject
	{
		private StatusTypeEnum _statusType = StatusTypeEnum.Custom;

		/// <summary>
		/// Creates an empty custom status.
		/// </summary>
		public Status()
		{
		}

		/// <summary>
		/// Creates a custom status with the specified text.
		/// </summary>
		public Status(string text) : base(text)
		{
		}

		internal Status(Guid id, StatusTypeEnum statusType, C1Brush brush, string text)
			: base(brush.BackColor, text, text)
		{
			SetId(id);
			_statusType = statusType;
			Brush = brush;
		}

		/// <summary>
		/// Gets the kind of the status.
		/// </summary>
		public StatusTypeEnum StatusType
		{
			get { return _statusType; }
		}
	}

	/// <summary>
	/// The availability statuses of a schedule; it starts with the four standard ones.
	/// </summary>
	public class StatusCollection : BaseCollection<Status>
	{
		internal static readonly Guid FreeId = new Guid("{8E4BB0B7-B1B6-4F09-9AD3-3CDC1B0F7A01}");
		internal static readonly Guid TentativeId = new Guid("{8E4BB0B7-B1B6-4F09-9AD3-3CDC1B0F7A02}");
		internal static readonly Guid BusyId = new Guid("{8E4BB0B7-B1B6-4F09-9AD3-3CDC1B0F7A03}");
		internal static readonly Guid OutOfOfficeId = new Guid("{8E4BB0B7-B1B6-4F09-9AD3-3CDC1B0F7A04}");

		/// <summary>
		/// Creates a collection of the standard statuses.
		/// </summary>
		public StatusCollection() : this(null)
		{
		}

		internal StatusCollection(object owner) : base(owner)
		{
			LoadDefaults();
		}

		/// <summary>
		/// Replaces the statuses by the four standard ones.
		/// </summary>
		public void LoadDefaults()
		{
			Clear();
			Color white = PlatformIndependenceHelper.GetColor(0xFFFFFFFF);
			Color blue = PlatformIndependenceHelper.GetColor(0xFF0000FF);
			Add(new Status(FreeId, StatusTypeEnum.Free, new C1Brush(white), C1_Schedule_Statuses.Free));
			Add(new Status(TentativeId, StatusTypeEnum.Tentative, new C1Brush(blue, white, C1BrushStyleEnum.BackwardDiagonal), C1_Schedule_Statuses.Tentative));
			Add(new Status(BusyId, StatusTypeEnum.Busy, new C1Brush(blue), C1_Schedule_Statuses.Busy));
			Add(new Status(OutOfOfficeId, StatusTypeEnum.OutOfOffice, new C1Brush(PlatformIndependenceHelper.GetColor(0xFF800080)), C1_Schedule_Statuses.OutOfOffice));
		}

		/// <summary>
		/// Gives the standard statuses the texts of the current culture.
		/// </summary>
		internal void RefreshDefaults()
		{
			Status status;
			if ((status = this[FreeId]) != null)
				status.Text = status.MenuCaption = C1_Schedule_Statuses.Free;
			if ((status = this[TentativeId]) != null)
				status.Text = status.MenuCaption = C1_Schedule_Statuses.Tentative;
			if ((status = this[BusyId]) != null)
				status.Text = status.MenuCaption = C1_Schedule_Statuses.Busy;
			if ((status = this[OutOfOfficeId]) != null)
				status.Text = status.MenuCaption = C1_Schedule_Statuses.OutOfOffice;
		}
	}
}
