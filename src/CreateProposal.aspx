<%@ Page Language="C#" Inherits="Project_CreateProposal" %>
<!DOCTYPE html>
<html>
<head runat="server" />
<body>
<form runat="server">
    <p>分类 <asp:DropDownList ID="ddlCategory" runat="server" OnPreRender="ddlCategory_PreRender" />
    筹资目标 <asp:DropDownList ID="ddlGoal" runat="server">
        <asp:ListItem>5000</asp:ListItem><asp:ListItem>20000</asp:ListItem><asp:ListItem>100000</asp:ListItem>
    </asp:DropDownList></p>
    <p>项目描述 <asp:TextBox ID="txtDescription" runat="server" TextMode="MultiLine" /></p>
    <p>项目奖励 <asp:TextBox ID="txtRewardDesc" runat="server" TextMode="MultiLine" /></p>
    <p>更多信息 <asp:TextBox ID="txtRelatedInfo" runat="server" TextMode="MultiLine" /></p>
    <asp:Button ID="btnSubmit" runat="server" Text="提交" OnClick="btnSubmit_Click" />
    <asp:Label ID="lblErrorMessage" runat="server" />
</form>
</body>
</html>
