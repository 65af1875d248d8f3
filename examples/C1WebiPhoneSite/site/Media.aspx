<%@ Page Language="C#" %>
<%@ Register TagPrefix="cf" Namespace="C1.Web.iPhone.C1CoverFlow" Assembly="C1.Web.iPhone.4" %>
<%@ Register TagPrefix="lp" Namespace="C1.Web.iPhone.C1LaunchPad" Assembly="C1.Web.iPhone.4" %>
<%@ Register TagPrefix="dl" Namespace="C1.Web.iPhone.C1Dialog" Assembly="C1.Web.iPhone.4" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Media</title></head>
<body>
<form id="form1" runat="server">
	<asp:ScriptManager ID="ScriptManager1" runat="server" />
	<cf:C1CoverFlow ID="Covers" runat="server">
		<Covers>
			<cf:C1Cover Text="First cover" />
			<cf:C1Cover Text="Second cover" />
		</Covers>
	</cf:C1CoverFlow>
	<lp:C1LaunchPad ID="Launcher" runat="server">
		<Pages>
			<lp:C1LaunchPage>
				<Items>
					<lp:C1LaunchPadItem Text="Mail" />
					<lp:C1LaunchPadItem Text="Maps" />
				</Items>
			</lp:C1LaunchPage>
		</Pages>
	</lp:C1LaunchPad>
	<dl:C1Dialog ID="Dialog1" runat="server">
		<Content>Are you sure?</Content>
	</dl:C1Dialog>
	<asp:Label ID="Result" runat="server" />
	<p><a href="Default.aspx">All examples</a></p>
</form>
</body>
</html>
