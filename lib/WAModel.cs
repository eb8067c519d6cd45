/*
 * Plain data classes that the data access layer maps to and from the ProjectProposal, Message and
 * Users tables, plus one-member enums for proposal status, message category and message status.
 * The Status and MsgCategory properties hold strings rather than these enum values.
 */
using System;

namespace QuasaLia.WAModel.Common
{
    public enum ProposalStatus { Submitted }

    public enum MessageCategory { System }

    public enum MessageStatus { UnRead }
}

namespace QuasaLia.WAModel.Projects
{
    public class ProjectProposal
    {
        public int CategoryID { get; set; }
        public string CategoryDesc { get; set; }
        public DateTime CreatedTime { get; set; }
        public string Description { get; set; }
        public string Goal { get; set; }
        public string RelatedInformation { get; set; }
        public string RewardInfo { get; set; }
        public string Status { get; set; }
        public int UserID { get; set; }
    }
}

namespace QuasaLia.WAModel.Users
{
    public class Message
    {
        public string Content { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedTime { get; set; }
        public int From { get; set; }
        public string MsgCategory { get; set; }
        /// <summary>
        /// Null when the message belongs to no project or proposal.
        /// </summary>
        public int? ProjectId { get; set; }
        public int? ProposalId { get; set; }
        public string Status { get; set; }
        public int To { get; set; }
    }

    public class User
    {
        public string Email { get; set; }
        public string NickName { get; set; }
    }
}
