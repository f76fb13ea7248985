<%@ Page Language="C#" %>
<%@ Import Namespace="DrameNo" %>
<script runat="server">
    // Calls every WebUtils method, as a page of the application would.
    void Page_Load(object sender, EventArgs e)
    {
        WebUtils.OpenWindow("a.aspx", this);
        WebUtils.ReplaceWindow("b.aspx", "_self", true, this);
        WebUtils.OpenWindow("c.aspx", 300, 200, false, true, this);
        WebUtils.OpenWindow("d.aspx", 640, 480, this);
        WebUtils.ShowModalDialog("e.aspx", 400, 100, this);
        WebUtils.CloseWindow(this);
        WebUtils.CloseParentWindow(this);
        WebUtils.MessageBox("Saved", this);
        WebUtils.MessageBox("Not saved: \"C:\\data\"\nTry again", this);
        WebUtils.SetWindowReturnValue("42", this);
        WebUtils.AddDoPostbackScript("form1", this);
    }
</script>
<html><body><form id="form1" runat="server"></form></body></html>
