<%@ Page Language="C#" %>
<%@ Register TagPrefix="cz" Namespace="Interval.CZ.Web.UI.WebControls" Assembly="Pagination" %>
<script runat="server">
    void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            code.VirtualItemCount = 50;
            code.PageButtonCount = 2;
        }
    }

    void setItems_Click(object sender, EventArgs e)
    {
        code.VirtualItemCount = int.Parse(items.Text);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Pagers for the tests</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="name" runat="server" />
        <asp:RequiredFieldValidator ID="nameRequired" runat="server" ControlToValidate="name"
            ErrorMessage="Enter a name" Display="Dynamic" EnableClientScript="false" />
        <div id="nextPrev"><cz:Pagination ID="next" runat="server" Mode="NextPrev" VirtualItemCount="2" PageSize="1" /></div>
        <div id="numeric"><cz:Pagination ID="numbers" runat="server" Mode="Numeric" VirtualItemCount="30"
            NumericRepeatDirection="Vertical" /></div>
        <div id="empty"><cz:Pagination ID="none" runat="server" VirtualItemCount="0" /></div>
        <div id="texts"><cz:Pagination ID="texts" runat="server" VirtualItemCount="30"
            PrevPageText="Back" PrevPageToolTip="Previous page" NextPageText="Forward" NextPageToolTip="Next page"
            GoToPageText="Jump" GoToPageToolTip="Jump to the chosen page" NumericPagesToolTip="Pages"
            ButtonCssClass="pager-buttons" RadioButtonCssClass="pager-pages" /></div>
        <div id="code"><cz:Pagination ID="code" runat="server" SelectedPageIndex="1" /></div>
        <asp:TextBox ID="items" runat="server" />
        <asp:Button ID="setItems" runat="server" Text="Set items" CausesValidation="false" OnClick="setItems_Click" />
    </form>
</body>
</html>
