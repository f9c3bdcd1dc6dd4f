using System.Data;
using Sitecore.DMS.Tools.Optimization.Database;

namespace Sitecore.DMS.Tools.Optimization.Issues
{
  /// <summary>
  /// The finding visits without languages issue.
  /// </summary>
  internal abstract class MissingVisitLanguageIssue : Issue
  {
    /// <summary>
    /// Gets the issue name.
    /// </summary>
    protected override string OnGetName()
    {
      return MissingVisitLanguageResources.ISSUE_NAME;
    }

    /// <summary>
    /// Gets the issue description.
    /// </summary>
    protected override string OnGetDescription()
    {
      return MissingVisitLanguageResources.ISSUE_DESCRIPTION;
    }
  }

  /// <summary>
  /// The finding visits without languages issue for SQL.
  /// </summary>
  internal class SqlMissingVisitLanguageIssue : MissingVisitLanguageIssue
  {
    /// <summary>
    /// Gets the search query.
    /// </summary>
    protected override string SearchQuery
    {
      get
      {
        return MissingVisitLanguageResources.SQL_ANALYSE;
      }
    }

    /// <summary>
    /// Called when enumerating of issues is about to start.
    /// </summary>
    /// <param name="connection">The connection.</param>
    protected override long OnPrepare(IDbConnection connection)
    {
      // The work table is created before it is filled, because the populate statement inserts into
      // it on this connection.
      using (var command = DataContext.CreateCommand(connection, MissingVisitLanguageResources.SQL_CREATE_TODO_TABLE, CommandType.Text))
        command.ExecuteNonQuery();

      // The returned row count is the number of visits queued for repair and is the total the
      // batches work through.
      using (var command = DataContext.CreateCommand(connection, MissingVisitLanguageResources.SQL_POPULATE_TODO_TABLE, CommandType.Text))
        return command.ExecuteNonQuery();
    }

    /// <summary>
    /// Called when processing of the issue is about to start.
    /// </summary>
    /// <param name="connection">The connection.</param>
    /// <param name="transaction">The transaction.</param>
    protected override long OnProcessBatch(IDbConnection connection, IDbTransaction transaction)
    {
      // The fix runs before the work rows are removed, so both statements act on the same batch
      // inside one transaction.
      using (var command = DataContext.CreateBatchCommand(connection, transaction, MissingVisitLanguageResources.SQL_PROCESS_BATCH, "@batch", this.BatchSize))
        command.ExecuteNonQuery();

      // Only removed work rows are counted, so the result tracks queue progress rather than the
      // number of visits changed.
      long recordsAffected = 0;

      // SQL Server binds the batch size through "@batch".
      using (var command = DataContext.CreateBatchCommand(connection, transaction, MissingVisitLanguageResources.SQL_REMOVE_BATCH, "@batch", this.BatchSize))
        recordsAffected += command.ExecuteNonQuery();

      return recordsAffected;
    }
  }

  /// <summary>
  /// The finding visits without languages issue for Oracle.
  /// </summary>
  internal class OraMissingVisitLanguageIssue : MissingVisitLanguageIssue
  {
    /// <summary>
    /// Gets the search query.
    /// </summary>
    protected override string SearchQuery
    {
      get
      {
        return MissingVisitLanguageResources.ORA_ANALYSE;
      }
    }

    /// <summary>
    /// Called when enumerating of issues is about to start.
    /// </summary>
    /// <param name="connection">The connection.</param>
    protected override long OnPrepare(IDbConnection connection)
    {
      // Any work table left by an earlier run is dropped before it is created again.
      using (var command = DataContext.CreateCommand(connection, MissingVisitLanguageResources.ORA_DROP_TODO_TABLE, CommandType.Text))
        command.ExecuteNonQuery();

      using (var command = DataContext.CreateCommand(connection, MissingVisitLanguageResources.ORA_CREATE_TODO_TABLE, CommandType.Text))
        command.ExecuteNonQuery();

      // The returned row count is the number of visits queued for repair.
      using (var command = DataContext.CreateCommand(connection, MissingVisitLanguageResources.ORA_POPULATE_TODO_TABLE, CommandType.Text))
        return command.ExecuteNonQuery();
    }

    /// <summary>
    /// Called when processing of the issue is about to start.
    /// </summary>
    /// <param name="connection">The connection.</param>
    /// <param name="transaction">The transaction.</param>
    protected override long OnProcessBatch(IDbConnection connection, IDbTransaction transaction)
    {
      // Oracle binds the batch size as "batch" with no prefix.
      using (var command = DataContext.CreateBatchCommand(connection, transaction, MissingVisitLanguageResources.ORA_PROCESS_BATCH, "batch", this.BatchSize))
        command.ExecuteNonQuery();

      long recordsAffected = 0;

      // Assigned, not accumulated, so the result is the count of queued rows this remove step
      // cleared.
      using (var command = DataContext.CreateBatchCommand(connection, transaction, MissingVisitLanguageResources.ORA_REMOVE_BATCH, "batch", this.BatchSize))
        recordsAffected = command.ExecuteNonQuery();

      return recordsAffected;
    }

    /// <summary>
    /// Called when processing of the issue has finished.
    /// </summary>
    /// <param name="connection">The connection.</param>
    protected override void OnFinish(IDbConnection connection)
    {
      // The Oracle work table is dropped once processing ends, using the same statement as in
      // preparation.
      using (var command = DataContext.CreateCommand(connection, MissingVisitLanguageResources.ORA_DROP_TODO_TABLE, CommandType.Text))
        command.ExecuteNonQuery();
    }
  }
}
