<%@ Page Language="C#" %>
<%-- Stand-in for the sign-in service: signs in the member whose UserId it is given, then returns to ReturnUrl. --%>
<script runat="server">
void Page_Load(object sender, EventArgs e)
{
    if (Request["UserId"] == null) return;
    FormsAuthentication.SetAuthCookie(int.Parse(Request["UserId"]).ToString(), false);
    Response.Redirect(Request["ReturnUrl"] ?? "~/CreateProposal.aspx");
}
</script>
<form>UserId <input name="UserId" /> <button>登录</button></form>
