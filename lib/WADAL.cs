/*
 * Data access for categories, proposals, messages, users and category editors, all going through
 * SqlHelper.Query, which returns a fully loaded DataTable. Query joins the ambient
 * System.Transactions transaction or starts its own, and keeps one open SQLite connection per
 * transaction in a shared map, so calls inside one TransactionScope share a connection. That
 * connection is disposed and dropped from the map when its transaction completes.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Transactions;
using Mono.Data.Sqlite;

namespace QuasaLia.WADAL
{
    /// <summary>Runs SQL with values @p0, @p1... in the ambient transaction, or one of its own, on the
    /// connection that this transaction's calls share.</summary>
    public static class SqlHelper
    {
        /// <summary>
        /// An entry lives from the first Query in a transaction until that transaction's
        /// TransactionCompleted event; all access locks the dictionary itself.
        /// </summary>
        private static readonly Dictionary<Transaction, SqliteConnection> shared = new Dictionary<Transaction, SqliteConnection>();

        public static DataTable Query(string sql, params object[] values)
        {
            // The default TransactionScope joins Transaction.Current when there is one; otherwise
            // it creates a transaction that ends when this using block disposes.
            using (TransactionScope scope = new TransactionScope())
            {
                Transaction transaction = Transaction.Current;
                SqliteConnection connection;
                lock (shared)
                {
                    if (!shared.TryGetValue(transaction, out connection))
                    {
                        connection = new SqliteConnection(ConfigurationManager.ConnectionStrings["WA"].ConnectionString);
                        connection.Open();
                        shared[transaction] = connection;
                        // The handler runs on commit or rollback; without it, entries and open
                        // connections would stay in the map.
                        transaction.TransactionCompleted += delegate { lock (shared) shared.Remove(transaction); connection.Dispose(); };
                    }
                }
                using (SqliteCommand command = new SqliteCommand(sql, connection))
                {
                    // Values bind by position: Query(sql, 5, "x") binds @p0 to 5 and @p1 to "x",
                    // so the SQL must name its parameters in that order.
                    for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
                    DataTable table = new DataTable();
                    table.Load(command.ExecuteReader());
                    // Complete only votes to commit; a joined outer scope still decides. An
                    // exception before this line rolls back when the scope disposes.
                    scope.Complete();
                    return table;
                }
            }
        }
    }
}

namespace QuasaLia.WADAL.Common
{
    public class Category
    {
        public DataTable GetAllCategories()
        {
            return SqlHelper.Query("SELECT CategoryID, CategoryName FROM Category");
        }
    }
}

namespace QuasaLia.WADAL.Projects
{
    public class ProjectProposal
    {
        public int Add(WAModel.Projects.ProjectProposal m)
        {
            // Parameters follow the column list, so CategoryID is @p0 and UserID is @p8; the
            // result is the new row ID from last_insert_rowid().
            return Convert.ToInt32(SqlHelper.Query("INSERT INTO ProjectProposal (CategoryID, CategoryDesc, CreatedTime, Description, Goal, RelatedInformation, RewardInfo, Status, UserID)"
                + " VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8); SELECT last_insert_rowid()",
                m.CategoryID, m.CategoryDesc, m.CreatedTime, m.Description, m.Goal, m.RelatedInformation, m.RewardInfo, m.Status, m.UserID).Rows[0][0]);
        }

        public WAModel.Projects.ProjectProposal GetModel(int proposalId)
        {
            // FirstOrDefault gives null when no row matches, so an unknown ID returns null.
            DataRow row = SqlHelper.Query("SELECT * FROM ProjectProposal WHERE ProposalID = @p0", proposalId).Select().FirstOrDefault();
            // Only the five text columns are mapped; CategoryID, CreatedTime, Status and UserID
            // keep their default values.
            return row == null ? null : new WAModel.Projects.ProjectProposal
            {
                CategoryDesc = row["CategoryDesc"].ToString(),
                Description = row["Description"].ToString(),
                Goal = row["Goal"].ToString(),
                RelatedInformation = row["RelatedInformation"].ToString(),
                RewardInfo = row["RewardInfo"].ToString()
            };
        }
    }
}

namespace QuasaLia.WADAL.Users
{
    public class Message
    {
        public void Add(WAModel.Users.Message m)
        {
            // From and To fill FromUserID and ToUserID; a null ProjectId or ProposalId is passed
            // as a null value.
            SqlHelper.Query("INSERT INTO Message (Content, CreatedBy, CreatedTime, FromUserID, MsgCategory, ProjectID, ProposalID, Status, ToUserID)"
                + " VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                m.Content, m.CreatedBy, m.CreatedTime, m.From, m.MsgCategory, m.ProjectId, m.ProposalId, m.Status, m.To);
        }
    }

    public class User
    {
        public WAModel.Users.User GetModel(int userId)
        {
            DataRow row = SqlHelper.Query("SELECT NickName, Email FROM Users WHERE UserID = @p0", userId).Select().FirstOrDefault();
            return row == null ? null : new WAModel.Users.User { NickName = row["NickName"].ToString(), Email = row["Email"].ToString() };
        }
    }
}

namespace QuasaLia.WADAL.Management
{
    public class Administrators
    {
    }

    public class DataAuthorization
    {
        public int GetEditor(string categoryId)
        {
            // With no matching row, Rows[0] throws; with several, the first row returned wins.
            return Convert.ToInt32(SqlHelper.Query("SELECT UserID FROM CategoryEditor WHERE CategoryID = @p0", categoryId).Rows[0][0]);
        }
    }
}
