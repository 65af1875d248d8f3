using System;

namespace C1.Util.Licensing
{
	#region Product attributes

	#region C1ProductInfo
	/// <summary>
	/// Use the C1ProductInfo class to get information about C1 build and trial products (read only).
	/// </summary>
	public class C1ProductInfoAttribute : Attribute
	{
		#region ** fields
		#endregion

		#region ** ctor
		#endregion

		//--------------------------------------------------------------------
		#region ** public
		// product access members.
		public string ProductCode
		{
			// Always null.
			get {return null;}
		}

		public string ProductGUID
		{
			// Always null.
			get {return null;}
		}
		#endregion
	}
	#endregion

	#endregion
}
