<%@ Page Language="C#" %>
<%@ Register TagPrefix="c1" Namespace="C1.Web.iPhone.C1Calendar" Assembly="C1.Web.iPhone.4" %>
<script runat="server">
	protected void Page_Load(object sender, EventArgs e)
	{
		if (!IsPostBack)
		{
			Calendar1.DisplayDate = new DateTime(2024, 3, 1);
		}
	}
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Calendar</title></head>
<body>
<form id="form1" runat="server">
	<asp:ScriptManager ID="ScriptManager1" runat="server" />
	<c1:C1Calendar ID="Calendar1" runat="server" />
	<asp:Label ID="Result" runat="server" />
	<p><a href="Default.aspx">All examples</a></p>
</form>
</body>
</html>
