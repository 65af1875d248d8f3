<%@ Page Language="C#" %>
<%@ Register TagPrefix="c1" Namespace="C1.Web.iPhone.C1Button" Assembly="C1.Web.iPhone.4" %>
<script runat="server">
	protected void OkButton_Click(object sender, EventArgs e)
	{
		Result.Text = "Clicked " + ((C1.Web.iPhone.C1Button.C1Button)sender).Text;
	}
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Buttons</title></head>
<body>
<form id="form1" runat="server">
	<asp:ScriptManager ID="ScriptManager1" runat="server" />
	<c1:C1Button ID="OkButton" runat="server" Text="OK" AutoPostBack="true" OnClick="OkButton_Click" />
	<asp:Label ID="Result" runat="server" />
</form>
</body>
</html>
