namespace C1
{
	/// <summary>
	/// The messages of LiveLinq's exceptions, read from the C1.LiveLinq.EMCommon resources.
	/// </summary>
	internal class EMCommon
	{
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					resourceMan = new global::System.Resources.ResourceManager("C1.LiveLinq.EMCommon", typeof(EMCommon).Assembly);
				}
				return resourceMan;
			}
		}


		internal static string Argument_ArrayIsTooSmall
		{
			get { return ResourceManager.GetString("Argument_ArrayIsTooSmall", resourceCulture); }
		}

		internal static string Assert_ValuesEqual
		{
			get { return ResourceManager.GetString("Assert_ValuesEqual", resourceCulture); }
		}

		internal static string Assert_ValuesNotEqual
		{
			get { return ResourceManager.GetString("Assert_ValuesNotEqual", resourceCulture); }
		}

		internal static string CreateNew_IsDirty
		{
			get { return ResourceManager.GetString("CreateNew_IsDirty", resourceCulture); }
		}

		internal static string Errors_ObjIsNull
		{
			get { return ResourceManager.GetString("Errors_ObjIsNull", resourceCulture); }
		}

		internal static string Errors_StringIsNull
		{
			get { return ResourceManager.GetString("Errors_StringIsNull", resourceCulture); }
		}

		internal static string Errors_UnexpectedEnumValue
		{
			get { return ResourceManager.GetString("Errors_UnexpectedEnumValue", resourceCulture); }
		}

		internal static string ExceptionInKeySelector
		{
			get { return ResourceManager.GetString("ExceptionInKeySelector", resourceCulture); }
		}

		internal static string Exception_InCollectionSelector
		{
			get { return ResourceManager.GetString("Exception_InCollectionSelector", resourceCulture); }
		}

		internal static string Exception_InPredicate
		{
			get { return ResourceManager.GetString("Exception_InPredicate", resourceCulture); }
		}

		internal static string Exception_InResultSelectorWithBody
		{
			get { return ResourceManager.GetString("Exception_InResultSelectorWithBody", resourceCulture); }
		}

		internal static string ObservableSource_ItemWasNotAdded
		{
			get { return ResourceManager.GetString("ObservableSource_ItemWasNotAdded", resourceCulture); }
		}

		internal static string Property_IsReadOnly
		{
			get { return ResourceManager.GetString("Property_IsReadOnly", resourceCulture); }
		}

		internal static string Security_MemberIsNotAccessible
		{
			get { return ResourceManager.GetString("Security_MemberIsNotAccessible", resourceCulture); }
		}

		internal static string TypeArgument_NotDelegate
		{
			get { return ResourceManager.GetString("TypeArgument_NotDelegate", resourceCulture); }
		}
	}
}
