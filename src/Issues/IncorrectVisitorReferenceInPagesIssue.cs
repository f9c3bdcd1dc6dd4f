using System.Data;
using Sitecore.DMS.Tools.Optimization.Database;

namespace Sitecore.DMS.Tools.Optimization.Issues
{
  /// <summary>
  /// The fixing incorrect visitor reference in pages issue.
  /// </summary>
  internal abstract class IncorrectVisitorReferenceInPagesIssue : Issue
  {
    /// <summary>
    /// Gets the issue name.
    /// </summary>
    protected override string OnGetName()
    {
      return IncorrectVisitorReferenceInPagesResources.ISSUE_NAME;
    }

    /// <summary>
    /// Gets the issue description.
    /// </summary>
    protected override string OnGetDescription()
    {
      return IncorrectVisitorReferenceInPagesResources.ISSUE_DESCRIPTION;
    }
  }

  /// <summary>
  /// Defines fixing incorrect visitor reference in pages issue for SQL.
  /// </summary>
  internal class SqlIncorrectVisitorReferenceInPagesIssue : IncorrectVisitorReferenceInPagesIssue
  {
    /// <summary>
    /// Gets the search query.
    /// </summary>
    protected override string SearchQuery
    {
      get
      {
        return IncorrectVisitorReferenceInPagesResources.SQL_ANALYSE;
      }
    }

    /// <summary>
    /// Called when enumerating of issues is about to start.
    /// </summary>
    protected override long OnPrepare(IDbConnection connection)
    {
      // The work table must exist before the populate step, which inserts into it on the same
      // connection.
      using (var command = DataContext.CreateCommand(connection, IncorrectVisitorReferenceInPagesResources.SQL_CREATE_TODO_TABLE, CommandType.Text))
        command.ExecuteNonQuery();

      // The returned row count is the number of pages queued for repair and sets the total
      // the batches work through.
      using (var command = DataContext.CreateCommand(connection, IncorrectVisitorReferenceInPagesResources.SQL_POPULATE_TODO_TABLE, CommandType.Text))
        return command.ExecuteNonQuery();
    }

    /// <summary>
    /// Called when processing of the issue is about to start.
    /// </summary>
    /// <param name="connection">The connection.</param>
    /// <param name="transaction">The transaction.</param>
    protected override long OnProcessBatch(IDbConnection connection, IDbTransaction transaction)
    {
      // The fix must run before the remove step, while the batch of queued rows it reads is still
      // in the work table.
      using (var command = DataContext.CreateBatchCommand(connection, transaction, IncorrectVisitorReferenceInPagesResources.SQL_PROCESS_BATCH, "@batch", this.BatchSize))
        command.ExecuteNonQuery();

      // The result counts only work rows removed, not pages changed by the fix.
      long recordsAffected = 0;

      // Both statements share the transaction, so the fix and the clearing of its queued rows
      // commit or roll back together.
      using (var command = DataContext.CreateBatchCommand(connection, transaction, IncorrectVisitorReferenceInPagesResources.SQL_REMOVE_BATCH, "@batch", this.BatchSize))
        recordsAffected += command.ExecuteNonQuery();

      return recordsAffected;
    }
  }

  /// <summary>
  /// Defines fixing incorrect visitor reference in pages issue for Oracle.
  /// </summary>
  internal class OraIncorrectVisitorReferenceInPagesIssue : IncorrectVisitorReferenceInPagesIssue
  {
    /// <summary>
    /// Gets the search query.
    /// </summary>
    protected override string SearchQuery
    {
      get
      {
        return IncorrectVisitorReferenceInPagesResources.ORA_ANALYSE;
      }
    }

    /// <summary>
    /// Called when enumerating of issues is about to start.
    /// </summary>
    protected override long OnPrepare(IDbConnection connection)
    {
      // Dropping first clears any work table left from an earlier run before it is recreated.
      using (var command = DataContext.CreateCommand(connection, IncorrectVisitorReferenceInPagesResources.ORA_DROP_TODO_TABLE, CommandType.Text))
        command.ExecuteNonQuery();

      using (var command = DataContext.CreateCommand(connection, IncorrectVisitorReferenceInPagesResources.ORA_CREATE_TODO_TABLE, CommandType.Text))
        command.ExecuteNonQuery();

      // The returned row count is the number of pages queued for repair.
      using (var command = DataContext.CreateCommand(connection, IncorrectVisitorReferenceInPagesResources.ORA_POPULATE_TODO_TABLE, CommandType.Text))
        return command.ExecuteNonQuery();
    }

    /// <summary>
    /// Called when processing of the issue is about to start.
    /// </summary>
    /// <param name="connection">The connection.</param>
    /// <param name="transaction">The transaction.</param>
    protected override long OnProcessBatch(IDbConnection connection, IDbTransaction transaction)
    {
      // Oracle takes the parameter name "batch" without the "@" prefix used for SQL Server.
      using (var command = DataContext.CreateBatchCommand(connection, transaction, IncorrectVisitorReferenceInPagesResources.ORA_PROCESS_BATCH, "batch", this.BatchSize))
        command.ExecuteNonQuery();

      long recordsAffected = 0;

      // Assigned rather than accumulated, so the result is the number of queued rows cleared by
      // this remove step alone.
      using (var command = DataContext.CreateBatchCommand(connection, transaction, IncorrectVisitorReferenceInPagesResources.ORA_REMOVE_BATCH, "batch", this.BatchSize))
        recordsAffected = command.ExecuteNonQuery();

      return recordsAffected;
    }

    /// <summary>
    /// Called when processing of the issue has finished.
    /// </summary>
    /// <param name="connection">The connection.</param>
    protected override void OnFinish(IDbConnection connection)
    {
      // The same drop statement used in preparation removes the Oracle work table when processing
      // is done.
      using (var command = DataContext.CreateCommand(connection, IncorrectVisitorReferenceInPagesResources.ORA_DROP_TODO_TABLE, CommandType.Text))
        command.ExecuteNonQuery();
    }
  }
}
