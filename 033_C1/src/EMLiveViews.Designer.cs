namespace C1
{
	/// <summary>
	/// The messages of LiveLinq's exceptions, read from the C1.LiveLinq.EMLiveViews resources.
	/// </summary>
	internal class EMLiveViews
	{
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					resourceMan = new global::System.Resources.ResourceManager("C1.LiveLinq.EMLiveViews", typeof(EMLiveViews).Assembly);
				}
				return resourceMan;
			}
		}


		internal static string AggregationView_CantBeMaintainedWithoutAttachView
		{
			get { return ResourceManager.GetString("AggregationView_CantBeMaintainedWithoutAttachView", resourceCulture); }
		}

		internal static string AggregationView_CantBeUpdateTarget
		{
			get { return ResourceManager.GetString("AggregationView_CantBeUpdateTarget", resourceCulture); }
		}

		internal static string AggregationView_EmptySource
		{
			get { return ResourceManager.GetString("AggregationView_EmptySource", resourceCulture); }
		}

		internal static string BinaryView_BothArgumentsAreUpdateTargets
		{
			get { return ResourceManager.GetString("BinaryView_BothArgumentsAreUpdateTargets", resourceCulture); }
		}

		internal static string GroupJoin_UpdateInnerSide
		{
			get { return ResourceManager.GetString("GroupJoin_UpdateInnerSide", resourceCulture); }
		}

		internal static string Group_CantBeUpdateTarget
		{
			get { return ResourceManager.GetString("Group_CantBeUpdateTarget", resourceCulture); }
		}

		internal static string GroupingView_GroupIsRemoving
		{
			get { return ResourceManager.GetString("GroupingView_GroupIsRemoving", resourceCulture); }
		}

		internal static string Grouping_CantBeUpdateTarget
		{
			get { return ResourceManager.GetString("Grouping_CantBeUpdateTarget", resourceCulture); }
		}

		internal static string ListenerHandle_ImmedaiteModeHandle
		{
			get { return ResourceManager.GetString("ListenerHandle_ImmedaiteModeHandle", resourceCulture); }
		}

		internal static string LiveViews_DuplicatesNotSupported
		{
			get { return ResourceManager.GetString("LiveViews_DuplicatesNotSupported", resourceCulture); }
		}

		internal static string Meta_ForeignPropertyDescriptor
		{
			get { return ResourceManager.GetString("Meta_ForeignPropertyDescriptor", resourceCulture); }
		}

		internal static string Meta_MemberInTypeIsNotAccessble
		{
			get { return ResourceManager.GetString("Meta_MemberInTypeIsNotAccessble", resourceCulture); }
		}

		internal static string Meta_MemberIsNotAccessble
		{
			get { return ResourceManager.GetString("Meta_MemberIsNotAccessble", resourceCulture); }
		}

		internal static string Meta_PropertyNotFound
		{
			get { return ResourceManager.GetString("Meta_PropertyNotFound", resourceCulture); }
		}

		internal static string Row_IsAlreadyDetached
		{
			get { return ResourceManager.GetString("Row_IsAlreadyDetached", resourceCulture); }
		}

		internal static string Row_IsDetached
		{
			get { return ResourceManager.GetString("Row_IsDetached", resourceCulture); }
		}

		internal static string Row_IsNotUpdatable
		{
			get { return ResourceManager.GetString("Row_IsNotUpdatable", resourceCulture); }
		}

		internal static string Transaction_ItemsAreNotEnhanced
		{
			get { return ResourceManager.GetString("Transaction_ItemsAreNotEnhanced", resourceCulture); }
		}

		internal static string ViewItemEnhancement_BaseTypeImplementsIEditableObject
		{
			get { return ResourceManager.GetString("ViewItemEnhancement_BaseTypeImplementsIEditableObject", resourceCulture); }
		}

		internal static string ViewItemEnhancement_BaseTypeImplementsIViewRowItem
		{
			get { return ResourceManager.GetString("ViewItemEnhancement_BaseTypeImplementsIViewRowItem", resourceCulture); }
		}

		internal static string ViewItemEnhancement_NonDynamicAnonymous
		{
			get { return ResourceManager.GetString("ViewItemEnhancement_NonDynamicAnonymous", resourceCulture); }
		}

		internal static string ViewItemEnhancement_PropertyNotVirtual
		{
			get { return ResourceManager.GetString("ViewItemEnhancement_PropertyNotVirtual", resourceCulture); }
		}

		internal static string View_AddingListenerToDeferredView
		{
			get { return ResourceManager.GetString("View_AddingListenerToDeferredView", resourceCulture); }
		}

		internal static string View_AlreadyHasAttachedViews
		{
			get { return ResourceManager.GetString("View_AlreadyHasAttachedViews", resourceCulture); }
		}

		internal static string View_AttachView_InvalidKey
		{
			get { return ResourceManager.GetString("View_AttachView_InvalidKey", resourceCulture); }
		}

		internal static string View_HasListeners
		{
			get { return ResourceManager.GetString("View_HasListeners", resourceCulture); }
		}

		internal static string View_InvalidOrdinalInOrderedView
		{
			get { return ResourceManager.GetString("View_InvalidOrdinalInOrderedView", resourceCulture); }
		}

		internal static string View_IsAlreadyAttached
		{
			get { return ResourceManager.GetString("View_IsAlreadyAttached", resourceCulture); }
		}

		internal static string View_NoResultSelector
		{
			get { return ResourceManager.GetString("View_NoResultSelector", resourceCulture); }
		}

		internal static string View_ResultSelectorWithAnonymousTypeExpected
		{
			get { return ResourceManager.GetString("View_ResultSelectorWithAnonymousTypeExpected", resourceCulture); }
		}

		internal static string View_TransactionWithComplexProperties
		{
			get { return ResourceManager.GetString("View_TransactionWithComplexProperties", resourceCulture); }
		}

		internal static string Xml_AdditionTargetIsNull
		{
			get { return ResourceManager.GetString("Xml_AdditionTargetIsNull", resourceCulture); }
		}
	}
}
