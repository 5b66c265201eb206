<%@ Page Language="C#" %>
<%@ Register TagPrefix="cz" Namespace="Interval.CZ.Web.UI.WebControls" Assembly="Pagination" %>
<script runat="server">
    void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            pager.VirtualItemCount = 95;
            pager.PageSize = 5;
        }
    }

    void pager_SelectedPageIndexChanged(object sender, EventArgs e)
    {
        lblPage.Text = "Page " + (pager.SelectedPageIndex + 1) + " of " + pager.PageCount;
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Pagination example</title>
</head>
<body>
    <form id="form1" runat="server">
        <cz:Pagination ID="pager" runat="server" PageButtonCount="3"
            OnSelectedPageIndexChanged="pager_SelectedPageIndexChanged" />
        <p><asp:Label ID="lblPage" runat="server" /></p>
    </form>
</body>
</html>
