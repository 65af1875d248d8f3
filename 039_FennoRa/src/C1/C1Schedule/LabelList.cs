namespace C1.C1Schedule
{
	/// <summary>
	/// Represents a list of labels.
	/// </summary>
	public class LabelList : BaseList<Label>
	{
		#region ctors
		internal LabelList(LabelCollection owner)
			: base(owner)
		{
		}
		internal LabelList(LabelList list)
			: base(list)
		{
		}
		#endregion

		#region object model
		/// <summary>
		/// Gets the LabelCollection that owns the list.
		/// </summary>
		internal new LabelCollection Owner
		{
			get
			{
				// Casting through object narrows the base owner; an owner of another type throws.
				return (LabelCollection)(object)base.Owner;
			}
		}
		#endregion
	}

}
