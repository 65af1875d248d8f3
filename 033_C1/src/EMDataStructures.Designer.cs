namespace C1
{
	/// <summary>
	/// The messages of LiveLinq's exceptions, read from the C1.LiveLinq.EMDataStructures resources.
	/// </summary>
	internal class EMDataStructures
	{
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					resourceMan = new global::System.Resources.ResourceManager("C1.LiveLinq.EMDataStructures", typeof(EMDataStructures).Assembly);
				}
				return resourceMan;
			}
		}


		internal static string DuplicateKey
		{
			get { return ResourceManager.GetString("DuplicateKey", resourceCulture); }
		}

		internal static string EnumFailedVersion
		{
			get { return ResourceManager.GetString("EnumFailedVersion", resourceCulture); }
		}

		internal static string KeyNotFound
		{
			get { return ResourceManager.GetString("KeyNotFound", resourceCulture); }
		}
	}
}
