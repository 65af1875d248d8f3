<%@ Page Language="C#" %>
<%@ Register TagPrefix="nl" Namespace="C1.Web.iPhone.C1NavigationList" Assembly="C1.Web.iPhone.4" %>
<%@ Register TagPrefix="pv" Namespace="C1.Web.iPhone.C1PickerView" Assembly="C1.Web.iPhone.4" %>
<script runat="server">
	protected void Page_Load(object sender, EventArgs e)
	{
		if (!IsPostBack)
		{
			Bound.DataBind();
		}
	}

	protected void Menu_ItemClick(object sender, C1.Web.iPhone.C1NavigationList.C1NavigationListBaseEventArgs e)
	{
		Result.Text = "Item " + e.Item.Text;
	}
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Lists</title></head>
<body>
<form id="form1" runat="server">
	<asp:ScriptManager ID="ScriptManager1" runat="server" />
	<nl:C1NavigationList ID="Menu" runat="server" OnItemClick="Menu_ItemClick">
		<Items>
			<nl:C1NavigationListHeaderItem Text="Settings" />
			<nl:C1NavigationListLinkItem Text="Home" NavigateUrl="Default.aspx" />
			<nl:C1NavigationListButtonItem Text="Save" />
			<nl:C1NavigationListSwitchItem Text="Wi-Fi" Checked="true" />
			<nl:C1NavigationListTextItem Text="Name" />
			<nl:C1NavigationListInputItem Text="Email" />
			<nl:C1NavigationListOptionItem Text="Small" />
			<nl:C1NavigationListGroupItem Text="More">
				<Items>
					<nl:C1NavigationListItem Text="About" />
				</Items>
			</nl:C1NavigationListGroupItem>
		</Items>
	</nl:C1NavigationList>
	<asp:XmlDataSource ID="Cities" runat="server" XPath="/cities/city">
		<Data><cities><city name="Oslo"><district name="Frogner" /></city><city name="Bergen" /></cities></Data>
	</asp:XmlDataSource>
	<nl:C1NavigationList ID="Bound" runat="server" DataSourceID="Cities">
		<DataBindings>
			<nl:C1NavigationListItemBinding DataMember="city" TextField="name" />
			<nl:C1NavigationListItemBinding DataMember="district" TextField="name" />
		</DataBindings>
	</nl:C1NavigationList>
	<pv:C1PickerView ID="Picker" runat="server">
		<Pickers>
			<pv:C1Picker>
				<Items>
					<pv:C1PickerItem Text="Red" />
					<pv:C1PickerItem Text="Green" />
				</Items>
			</pv:C1Picker>
		</Pickers>
	</pv:C1PickerView>
	<asp:Label ID="Result" runat="server" />
	<p><a href="Default.aspx">All examples</a></p>
</form>
</body>
</html>
