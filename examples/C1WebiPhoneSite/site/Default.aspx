<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Phone browser controls</title></head>
<body>
	<h1>Phone browser controls</h1>
	<ul>
		<li><a href="Buttons.aspx">Buttons: C1Button, C1SegmentedButtons, C1SwitchButton, C1Slider</a></li>
		<li><a href="Calendar.aspx">C1Calendar</a></li>
		<li><a href="Views.aspx">Views: C1ViewPort, C1MultiView, C1TabBarController, C1ViewScroller</a></li>
		<li><a href="Lists.aspx">Lists: C1NavigationList (item kinds, data binding), C1PickerView</a></li>
		<li><a href="Media.aspx">C1CoverFlow, C1LaunchPad, C1Dialog</a></li>
	</ul>
</body>
</html>
