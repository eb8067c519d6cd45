/*
 * Code-behind for a form that lets a signed-in user submit a proposal in a chosen category. On
 * first load the category list is filled from the category data layer. On submit, the proposal is
 * saved, an unread system message describing it is addressed to that category's editor, and a
 * notification email is sent to the submitter, all within one transaction scope. The browser is
 * then sent to the category's listing. Failures are logged and a generic error is shown on the
 * page.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Transactions;
using QuasaLia.WAModel;
using QuasaLia.WAModel.Common;
using QuasaLia.WAModel.Projects;
using QuasaLia.WAModel.Users;
using QuasaLia.WADAL.Common;
using QuasaLia.WADAL.Projects;
using QuasaLia.WADAL.Users;
using QuasaLia.WACommon.Email;
using QuasaLia.WACommon.Web;
using QuasaLia.WADAL.Management;
using Bingo.Infrastructure.Emails;
using System.Text;
using System.Collections.Generic;
using QuasaLia.WACommon.Log;

public partial class Project_CreateProposal : BasePage
{
    /// <summary>
    /// Each page instance creates its own data-access objects; they live only for one request.
    /// </summary>
    QuasaLia.WADAL.Common.Category categoryDAL = new QuasaLia.WADAL.Common.Category();
    QuasaLia.WADAL.Projects.ProjectProposal proposalDAL = new QuasaLia.WADAL.Projects.ProjectProposal();
    QuasaLia.WADAL.Users.Message messageDAL = new QuasaLia.WADAL.Users.Message();
    Administrators adminDAL = new Administrators();
    private DataAuthorization daDAL=new DataAuthorization();

    protected void Page_Load(object sender, EventArgs e)
    {
        // Response.Redirect(url) without a second argument ends the response by aborting the
        // thread, so unauthenticated users never reach the binding or submit code below.
        if (!CurrentUser.IsAuthenticated)
        {
            Response.Redirect("../Account/Login.aspx?MainTab=UserLogin");
        }
        if (!IsPostBack)
        {
            this.Title = "创新偶然之戒 – 云帆";
            // Binding only on the first request keeps postbacks from appending a second copy of
            // every category to the list.
            BindCategory();
        }
    }

    private void BindCategory()
    {
        DataTable allCat = categoryDAL.GetAllCategories();
        ListItem item;
        string catName;
        foreach (DataRow row in allCat.Rows)
        {
            catName = row["CategoryName"].ToString();
            // DropDownList HTML-encodes item text when it renders, so names are decoded first to
            // avoid showing entities such as "&amp;" literally.
            catName = HttpUtility.HtmlDecode(catName);
            item = new ListItem(catName,row["CategoryID"].ToString());
            ddlCategory.Items.Add(item);
        }
    }

    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        try
        {
            QuasaLia.WAModel.Projects.ProjectProposal proposal = new QuasaLia.WAModel.Projects.ProjectProposal();
            // Work enlisted in this scope is committed only when Complete is reached; any
            // exception before then disposes the scope uncommitted, rolling the proposal and
            // message back together.
            using (TransactionScope tx = new TransactionScope())
            {
                // int.Parse throws if the selected value is not numeric; the catch below turns
                // that into the on-page error.
                proposal.CategoryID = int.Parse(ddlCategory.SelectedValue);
                proposal.CategoryDesc = ddlCategory.SelectedItem.Text.Trim();
                proposal.CreatedTime = DateTime.Now;
                proposal.Description = txtDescription.Text.Trim();
                proposal.Goal = ddlGoal.SelectedValue;
                proposal.RelatedInformation = txtRelatedInfo.Text.Trim();
                proposal.RewardInfo = txtRewardDesc.Text.Trim();
                proposal.Status = ProposalStatus.Submitted.ToString();
                proposal.UserID = CurrentUser.UserId;

                // The returned id links the message and email to the proposal, so the insert must
                // come before both.
                var proposalId = proposalDAL.Add(proposal);

                QuasaLia.WAModel.Users.Message message = new QuasaLia.WAModel.Users.Message();
                
                // Builds the content by reading the proposal back by id, which relies on the
                // insert above being visible inside the same transaction.
                message.Content = GetProposalApplicationMessageContent(proposalId);
                message.CreatedBy = CurrentUser.DisplayName;
                message.CreatedTime = DateTime.Now;
                message.From = CurrentUser.UserId;
                message.MsgCategory = MessageCategory.System.ToString();
                message.ProjectId = null;
                message.ProposalId = proposalId;
                message.Status = MessageStatus.UnRead.ToString();
                // The recipient is looked up from the selected category, so each category's editor
                // receives proposals for it.
                message.To = daDAL.GetEditor(ddlCategory.SelectedValue);

                messageDAL.Add(message);
                // Email errors are caught inside SendMessageEmail, so a failed send does not stop
                // Complete or undo the saved data.
                SendMessageEmail(proposalId);

                tx.Complete();
            }
            // Passing false skips the thread abort; this runs after the scope is disposed, so it
            // happens only once the transaction has finished.
            Response.Redirect("../Discover/FCategory.aspx?MainTab=Share&CategoryID="+proposal.CategoryID, false);
        }
        catch (Exception ex)
        {
            Logger.WriteErrorLog("创建建议出错，错误信息：" + ex);
            lblErrorMessage.Text = "创建建议出错，请联系管理员。";
        }
    }


    /// <summary>
    /// Sends the templated "ActionA" email to the submitting user with the proposal id as its only
    /// model value; nothing is sent if the user record is not found.
    /// </summary>
    public void SendMessageEmail(int proposalId)
    {
        var builder = MailServer.Instance.CreateBingoEmail("no-reply");
        var userDAL = new QuasaLia.WADAL.Users.User();
        if (CurrentUser != null)
        {
            var user = userDAL.GetModel(CurrentUser.UserId);
            if (user != null)
            {
                var model = new Dictionary<string, string>();
                model.Add("proposalId", proposalId.ToString());

                try
                {
                    // The address and display name come from the stored user record rather than
                    // the current session.
                    builder.Send(new System.Net.Mail.MailAddress(user.Email, user.NickName), "ActionA", model);
                }
                catch (Exception ex)
                {
                    Logger.WriteErrorLog(ex);
                }
            }
        }
    }


    private string GetProposalApplicationMessageContent(int proposalId)
    {
        // Only the category, goal and the three free-text fields of the stored proposal are used;
        // they are placed under fixed headings as HTML.
        QuasaLia.WAModel.Projects.ProjectProposal model = proposalDAL.GetModel(proposalId);
        StringBuilder sb = new StringBuilder();
        sb.Append("<p>提交申请</p>");
        sb.Append("<br />");
        sb.Append("<p>分类</p>");
        sb.Append("<p>" + HttpUtility.HtmlEncode(model.CategoryDesc) + "</p>");
        sb.Append("<br />");
        sb.Append("<p>筹资目标</p>");
        sb.Append("<p>" + HttpUtility.HtmlEncode(model.Goal) + "</p>");
        sb.Append("<br />");
        sb.Append(" <p>项目描述</p>");
        // Encoding runs first so that the "<br/>" and "&nbsp;" inserted afterwards survive as
        // markup while user text stays inert; e.g. "a  b\r\nc" becomes "a&nbsp;&nbsp;b<br/>c".
        sb.Append(" <p>" + HttpUtility.HtmlEncode(model.Description).Replace("\r\n", "<br/>").Replace(" ", "&nbsp;") + "</p>");
        sb.Append("<br />");
        sb.Append("<p>项目奖励</p>");
        // Same encode-then-format order as the description, applied to the reward text.
        sb.Append("<p>" + HttpUtility.HtmlEncode(model.RewardInfo).Replace("\r\n", "<br/>").Replace(" ", "&nbsp;") + "</p>");
        sb.Append("<br />");
        sb.Append("<p>更多信息</p>");
        sb.Append("<p>" + HttpUtility.HtmlEncode(model.RelatedInformation).Replace("\r\n", "<br/>").Replace(" ", "&nbsp;") + "</p>");
        return sb.ToString();
    }
    protected void ddlCategory_PreRender(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Typed accessors that cast the request context's profile and application instance for use by
    /// this page.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    protected global::ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }

    /// <summary>
    /// Control fields bound to the server controls of the same IDs in the page markup.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txtDescription;

    protected global::System.Web.UI.WebControls.TextBox txtRewardDesc;

    protected global::System.Web.UI.WebControls.TextBox txtRelatedInfo;

    protected global::System.Web.UI.WebControls.DropDownList ddlCategory;

    protected global::System.Web.UI.WebControls.DropDownList ddlGoal;

    protected global::System.Web.UI.WebControls.Button btnSubmit;

    protected global::System.Web.UI.WebControls.Label lblErrorMessage;
}
