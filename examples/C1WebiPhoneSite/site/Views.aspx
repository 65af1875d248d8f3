<%@ Page Language="C#" %>
<%@ Register TagPrefix="vp" Namespace="C1.Web.iPhone.C1ViewPort" Assembly="C1.Web.iPhone.4" %>
<%@ Register TagPrefix="mv" Namespace="C1.Web.iPhone.C1MultiView" Assembly="C1.Web.iPhone.4" %>
<%@ Register TagPrefix="tb" Namespace="C1.Web.iPhone.C1TabBarController" Assembly="C1.Web.iPhone.4" %>
<%@ Register TagPrefix="vs" Namespace="C1.Web.iPhone.C1ViewScroller" Assembly="C1.Web.iPhone.4" %>
<%@ Register TagPrefix="c1" Namespace="C1.Web.iPhone.C1Button" Assembly="C1.Web.iPhone.4" %>
<script runat="server">
	protected void Tabs_SelectedIndexChanged(object sender, EventArgs e)
	{
		Result.Text = "Tab " + Pages.SelectedIndex;
	}
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Views</title></head>
<body>
<form id="form1" runat="server">
	<asp:ScriptManager ID="ScriptManager1" runat="server" />
	<vp:C1ViewPort ID="ViewPort1" runat="server" Text="Views">
	</vp:C1ViewPort>
	<mv:C1MultiView ID="Pages" runat="server" OnSelectedIndexChanged="Tabs_SelectedIndexChanged">
		<Views>
			<mv:C1View ID="FirstView" runat="server" Text="First">First page</mv:C1View>
			<mv:C1View ID="SecondView" runat="server" Text="Second">Second page</mv:C1View>
		</Views>
	</mv:C1MultiView>
	<tb:C1TabBarController ID="Tabs" runat="server" MultiViewID="Pages">
		<TabBarItems>
			<tb:C1TabBarItem Text="First" ViewIndex="0" />
			<tb:C1TabBarItem Text="Second" ViewIndex="1" />
		</TabBarItems>
	</tb:C1TabBarController>
	<vs:C1ViewScroller ID="Scroller" runat="server">
		<Items>
			<vs:C1ScrollerItem runat="server" Text="A" />
			<vs:C1ScrollerItem runat="server" Text="B" TopOffset="-45" />
		</Items>
	</vs:C1ViewScroller>
	<asp:Label ID="Result" runat="server" />
	<p><a href="Default.aspx">All examples</a></p>
</form>
</body>
</html>
