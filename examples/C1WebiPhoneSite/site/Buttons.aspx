<%@ Page Language="C#" %>
<%@ Register TagPrefix="c1" Namespace="C1.Web.iPhone.C1Button" Assembly="C1.Web.iPhone.4" %>
<%@ Register TagPrefix="sb" Namespace="C1.Web.iPhone.C1SegmentedButtons" Assembly="C1.Web.iPhone.4" %>
<%@ Register TagPrefix="sw" Namespace="C1.Web.iPhone.C1SwitchButton" Assembly="C1.Web.iPhone.4" %>
<%@ Register TagPrefix="sl" Namespace="C1.Web.iPhone.C1Slider" Assembly="C1.Web.iPhone.4" %>
<script runat="server">
	protected void OkButton_Click(object sender, EventArgs e)
	{
		Result.Text = "Clicked " + ((C1.Web.iPhone.C1Button.C1Button)sender).Text;
	}

	protected void WifiSwitch_CheckedChanged(C1.Web.iPhone.C1SwitchButton.C1SwitchButton button)
	{
		Result.Text = "Switched " + (button.Checked ? "on" : "off");
	}

	protected void Volume_ValueChanged(object sender, C1.Web.iPhone.C1Slider.C1SliderEventArgs e)
	{
		Result.Text = "Volume " + ((C1.Web.iPhone.C1Slider.C1Slider)sender).Value;
	}
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Buttons</title></head>
<body>
<form id="form1" runat="server">
	<asp:ScriptManager ID="ScriptManager1" runat="server" />
	<c1:C1Button ID="OkButton" runat="server" Text="OK" AutoPostBack="true" OnClick="OkButton_Click" />
	<c1:C1Button ID="BackButton" runat="server" Text="Back" ButtonType="Back" NavigateUrl="Default.aspx" />
	<sb:C1SegmentedButtons ID="Segments" runat="server">
		<Buttons>
			<sb:C1SegmentedButton Text="Day" />
			<sb:C1SegmentedButton Text="Week" />
			<sb:C1SegmentedButton Text="Month" />
		</Buttons>
	</sb:C1SegmentedButtons>
	<sw:C1SwitchButton ID="WifiSwitch" runat="server" AutoPostBack="true" OnCheckedChanged="WifiSwitch_CheckedChanged" />
	<sl:C1Slider ID="Volume" runat="server" Value="30" MinimumValue="0" MaximumValue="100" OnValueChanged="Volume_ValueChanged" />
	<asp:Label ID="Result" runat="server" />
	<p><a href="Default.aspx">All examples</a></p>
</form>
</body>
</html>
