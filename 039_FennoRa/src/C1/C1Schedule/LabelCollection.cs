/*
 * Builds and maintains the twelve default appointment labels, each with a fixed Guid, a color and
 * a text from the resource class. Creating the collection fills it through LoadDefaults, and
 * RefreshDefaults later re-reads only the texts of whichever default labels are still present. The
 * two methods find the same labels only because they use identical Guid literals. The owner is
 * optional, and only a LabelStorage owner is kept as storage.
 */
using System;
using System.Globalization;

namespace C1.C1Schedule
{
	/// <summary>
	/// Represents collection of labels that can be applied to an appointment.
	/// </summary>
	public class LabelCollection : BaseCollection<Label>
	{
		/// <summary>
		/// Public so that other code can refer to the None label without repeating the literal;
		/// both LoadDefaults and RefreshDefaults use this field for that label.
		/// </summary>
		static public readonly Guid NoneLabelId = new Guid(@"{D3F876F9-881B-478c-8594-4941B92D6424}");

		/// <summary>
		/// Null when the owner is not a LabelStorage, including when the parameterless constructor
		/// passes null.
		/// </summary>
		LabelStorage _storage;

		#region ctors
		/// <summary>
		/// Creates new empty instance of the <see cref="LabelCollection"/> class.
		/// </summary>
		public LabelCollection()
			: this(null)
		{
		}

		/// <summary>
		/// Accepts any object as owner and passes it to the base class; the as-cast below leaves
		/// _storage null for any other type.
		/// </summary>
		internal LabelCollection(object owner)
			: base(owner)
		{
			_storage = owner as LabelStorage;

			// Runs after _storage is assigned, so a new collection starts with the twelve defaults
			// rather than empty.
			LoadDefaults();
		}
		#endregion

		#region object model
		/// <summary>
		/// Loads the default labels.
		/// </summary>
		/// <remarks>
		/// Are predefined labels:
		///		<list type="bullet">
		///		<item><description>None</description></item>
		///		<item><description>Important</description></item>
		///		<item><description>Business</description></item>
		///		<item><description>Personal</description></item>
		///		<item><description>Vacation</description></item>
		///		<item><description>Deadline</description></item>
		///		<item><description>Must Attend</description></item>
		///		<item><description>Travel Required</description></item>
		///		<item><description>Needs Preparation</description></item>
		///		<item><description>Birthday</description></item>
		///		<item><description>Anniversary</description></item>
		///		<item><description>Phone Call</description></item>
		///	</list>
		///	</remarks>
		public void LoadDefaults()
		{
			CultureInfo cultureInfo = (_storage == null) ? CalendarInfo.Culture : _storage.ScheduleStorage.Info.CultureInfo;
			// Removes every existing label first, including ones not in the default set, so a
			// repeated call ends with the twelve defaults again rather than adding them on top of
			// what is there.
			Clear();

			// This Label constructor passes the same resource string as both Text and MenuCaption,
			// so each default label starts with matching text and menu caption.
			Add(new Label(NoneLabelId, PlatformIndependenceHelper.GetColor( 0xFFFFFFFF ), FennoRa.Schedule.Resources.C1_Schedule_Labels.None));
			Add(new Label(new Guid(@"{9EFA1881-A29D-461d-BC50-E8027B12DD4C}"), PlatformIndependenceHelper.GetColor(0xFFFFB6C1), FennoRa.Schedule.Resources.C1_Schedule_Labels.Important));
			Add(new Label(new Guid(@"{DA09A26C-5AB3-460a-BD2C-E992B9E86E2B}"), PlatformIndependenceHelper.GetColor(0xFFB0C4DE), FennoRa.Schedule.Resources.C1_Schedule_Labels.Business));
			Add(new Label(new Guid(@"{7669CE0F-888C-4c50-BB4C-52E592310DDB}"), PlatformIndependenceHelper.GetColor(0xFF9ACD32), FennoRa.Schedule.Resources.C1_Schedule_Labels.Personal));
			Add(new Label(new Guid(@"{BF0B75A3-031C-457a-9A21-6B0C095AF673}"), PlatformIndependenceHelper.GetColor(0xFFF5F5DC), FennoRa.Schedule.Resources.C1_Schedule_Labels.Vacation));
			Add(new Label(new Guid(@"{002DFB0D-46D8-4b87-9B98-9B1D909B0249}"), PlatformIndependenceHelper.GetColor(0xFFFF7F50), FennoRa.Schedule.Resources.C1_Schedule_Labels.Deadline));
			Add(new Label(new Guid(@"{622D42F6-B114-4118-959A-E057DDD5C87E}"), PlatformIndependenceHelper.GetColor(0xFFFFDEAD), FennoRa.Schedule.Resources.C1_Schedule_Labels.MustAttend));
			Add(new Label(new Guid(@"{4AF15A3D-5D2E-4a3d-A3A0-F889DD7D3CAF}"), PlatformIndependenceHelper.GetColor(0xFF00FFFF), FennoRa.Schedule.Resources.C1_Schedule_Labels.TravelRequired));
			Add(new Label(new Guid(@"{3AD374E6-D019-4dc8-BC80-3B40DF854F3B}"), PlatformIndependenceHelper.GetColor(0xFFEEE8AA), FennoRa.Schedule.Resources.C1_Schedule_Labels.NeedsPreparation));
			Add(new Label(new Guid(@"{DE9AEF44-72B3-4787-97B8-FB6BC4AFF6A0}"), PlatformIndependenceHelper.GetColor(0xFFDDA0DD), FennoRa.Schedule.Resources.C1_Schedule_Labels.Birthday));
			Add(new Label(new Guid(@"{79DC5773-4DA2-465c-8CA0-A5842014D01A}"), PlatformIndependenceHelper.GetColor(0xFFB0E0E6), FennoRa.Schedule.Resources.C1_Schedule_Labels.Anniversary));
			Add(new Label(new Guid(@"{49A25D47-AFB1-4128-802C-371BFB18E65C}"), PlatformIndependenceHelper.GetColor(0xFFFFD700), FennoRa.Schedule.Resources.C1_Schedule_Labels.PhoneCall));
		}

		/// <summary>
		/// Updates only Text and MenuCaption of labels whose Guid matches a default, for example
		/// after the resource strings change. Colors, labels with other ids and the number of
		/// labels stay as they are, and text the user edited on a default label is overwritten.
		/// </summary>
		internal void RefreshDefaults()
		{
			CultureInfo cultureInfo = (_storage == null) ? CalendarInfo.Culture : _storage.ScheduleStorage.Info.CultureInfo;
			Label label;

			// The null check skips ids that are no longer in the collection, so a removed default
			// is not put back. The chained assignment sets MenuCaption and then Text to the same
			// string.
			if ((label = this[NoneLabelId]) != null)
				label.Text = label.MenuCaption = FennoRa.Schedule.Resources.C1_Schedule_Labels.None;
			// These literals must match those in LoadDefaults character for character; a Guid
			// changed in only one method would leave that label's text stale.
			if ((label = this[new Guid(@"{9EFA1881-A29D-461d-BC50-E8027B12DD4C}")]) != null)
				label.Text = label.MenuCaption = FennoRa.Schedule.Resources.C1_Schedule_Labels.Important;
			if ((label = this[new Guid(@"{DA09A26C-5AB3-460a-BD2C-E992B9E86E2B}")]) != null)
				label.Text = label.MenuCaption = FennoRa.Schedule.Resources.C1_Schedule_Labels.Business;
			if ((label = this[new Guid(@"{7669CE0F-888C-4c50-BB4C-52E592310DDB}")]) != null)
				label.Text = label.MenuCaption = FennoRa.Schedule.Resources.C1_Schedule_Labels.Personal;
			if ((label = this[new Guid(@"{BF0B75A3-031C-457a-9A21-6B0C095AF673}")]) != null)
				label.Text = label.MenuCaption = FennoRa.Schedule.Resources.C1_Schedule_Labels.Vacation;
			if ((label = this[new Guid(@"{002DFB0D-46D8-4b87-9B98-9B1D909B0249}")]) != null)
				label.Text = label.MenuCaption = FennoRa.Schedule.Resources.C1_Schedule_Labels.Deadline;
			if ((label = this[new Guid(@"{622D42F6-B114-4118-959A-E057DDD5C87E}")]) != null)
				label.Text = label.MenuCaption = FennoRa.Schedule.Resources.C1_Schedule_Labels.MustAttend;
			if ((label = this[new Guid(@"{4AF15A3D-5D2E-4a3d-A3A0-F889DD7D3CAF}")]) != null)
				label.Text = label.MenuCaption = FennoRa.Schedule.Resources.C1_Schedule_Labels.TravelRequired;
			if ((label = this[new Guid(@"{3AD374E6-D019-4dc8-BC80-3B40DF854F3B}")]) != null)
				label.Text = label.MenuCaption = FennoRa.Schedule.Resources.C1_Schedule_Labels.NeedsPreparation;
			if ((label = this[new Guid(@"{DE9AEF44-72B3-4787-97B8-FB6BC4AFF6A0}")]) != null)
				label.Text = label.MenuCaption = FennoRa.Schedule.Resources.C1_Schedule_Labels.Birthday;
			if ((label = this[new Guid(@"{79DC5773-4DA2-465c-8CA0-A5842014D01A}")]) != null)
				label.Text = label.MenuCaption = FennoRa.Schedule.Resources.C1_Schedule_Labels.Anniversary;
			if ((label = this[new Guid(@"{49A25D47-AFB1-4128-802C-371BFB18E65C}")]) != null)
				label.Text = label.MenuCaption = FennoRa.Schedule.Resources.C1_Schedule_Labels.PhoneCall;
		}
		#endregion
	}
}
