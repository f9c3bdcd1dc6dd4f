using System.Data;
using Sitecore.DMS.Tools.Optimization.Database;

namespace Sitecore.DMS.Tools.Optimization.Issues
{
  /// <summary>
  /// The finding visitors without visits issue.
  /// </summary>
  internal abstract class VisitorsWithNoVisitsIssue : Issue
  {
    /// <summary>
    /// Gets the issue name.
    /// </summary>
    protected override string OnGetName()
    {
      return VisitorsWithNoVisitsResources.ISSUE_NAME;
    }

    /// <summary>
    /// Gets the issue description.
    /// </summary>
    protected override string OnGetDescription()
    {
      return VisitorsWithNoVisitsResources.ISSUE_DESCRIPTION;
    }
  }

  /// <summary>
  /// The finding visitors without visits issue for SQL.
  /// </summary>
  internal class SqlVisitorsWithNoVisitsIssue : VisitorsWithNoVisitsIssue
  {
    /// <summary>
    /// Gets the search query.
    /// </summary>
    protected override string SearchQuery
    {
      get
      {
        return VisitorsWithNoVisitsResources.SQL_ANALYSE;
      }
    }

    /// <summary>
    /// Called when enumerating of issues is about to start.
    /// </summary>
    /// <param name="connection">The connection.</param>
    protected override long OnPrepare(IDbConnection connection)
    {
      // The work table is created on this connection before it is filled, so the populate step
      // below always has a target.
      using (var command = DataContext.CreateCommand(connection, VisitorsWithNoVisitsResources.SQL_CREATE_TODO_TABLE, CommandType.Text))
        command.ExecuteNonQuery();

      // The returned row count is the number of visitors queued for repair and is the total that
      // the batches work through.
      using (var command = DataContext.CreateCommand(connection, VisitorsWithNoVisitsResources.SQL_POPULATE_TODO_TABLE, CommandType.Text))
        return command.ExecuteNonQuery();
    }

    /// <summary>
    /// Called when processing of the issue is about to start.
    /// </summary>
    /// <param name="connection">The connection.</param>
    /// <param name="transaction">The transaction.</param>
    protected override long OnProcessBatch(IDbConnection connection, IDbTransaction transaction)
    {
      // The fix runs before the work rows are removed, so both statements in this transaction act
      // on the same batch of queued rows.
      using (var command = DataContext.CreateBatchCommand(connection, transaction, VisitorsWithNoVisitsResources.SQL_PROCESS_BATCH, "@batch", this.BatchSize))
        command.ExecuteNonQuery();

      // Only rows removed from the work table are counted, so the result measures queued entries
      // cleared, not rows changed by the fix.
      long recordsAffected = 0;

      // SQL Server binds the batch size through the "@batch" parameter name.
      using (var command = DataContext.CreateBatchCommand(connection, transaction, VisitorsWithNoVisitsResources.SQL_REMOVE_BATCH, "@batch", this.BatchSize))
        recordsAffected += command.ExecuteNonQuery();

      return recordsAffected;
    }
  }

  /// <summary>
  /// The finding visitors without visits issue for Oracle.
  /// </summary>
  internal class OraVisitorsWithNoVisitsIssue : VisitorsWithNoVisitsIssue
  {
    /// <summary>
    /// Gets the search query.
    /// </summary>
    protected override string SearchQuery
    {
      get
      {
        return VisitorsWithNoVisitsResources.ORA_ANALYSE;
      }
    }

    /// <summary>
    /// Called when enumerating of issues is about to start.
    /// </summary>
    /// <param name="connection">The connection.</param>
    protected override long OnPrepare(IDbConnection connection)
    {
      // Any work table left by an earlier run is dropped first, so the create step that follows
      // starts from a known state.
      using (var command = DataContext.CreateCommand(connection, VisitorsWithNoVisitsResources.ORA_DROP_TODO_TABLE, CommandType.Text))
        command.ExecuteNonQuery();

      using (var command = DataContext.CreateCommand(connection, VisitorsWithNoVisitsResources.ORA_CREATE_TODO_TABLE, CommandType.Text))
        command.ExecuteNonQuery();

      // The returned row count is the number of visitors queued for repair.
      using (var command = DataContext.CreateCommand(connection, VisitorsWithNoVisitsResources.ORA_POPULATE_TODO_TABLE, CommandType.Text))
        return command.ExecuteNonQuery();
    }

    /// <summary>
    /// Called when processing of the issue is about to start.
    /// </summary>
    /// <param name="connection">The connection.</param>
    /// <param name="transaction">The transaction.</param>
    protected override long OnProcessBatch(IDbConnection connection, IDbTransaction transaction)
    {
      // Oracle binds the parameter as "batch" without a prefix, which differs from the SQL Server
      // variant.
      using (var command = DataContext.CreateBatchCommand(connection, transaction, VisitorsWithNoVisitsResources.ORA_PROCESS_BATCH, "batch", this.BatchSize))
        command.ExecuteNonQuery();

      long recordsAffected = 0;

      // Assigned rather than added to, so the result is just the count of queued rows this remove
      // step cleared.
      using (var command = DataContext.CreateBatchCommand(connection, transaction, VisitorsWithNoVisitsResources.ORA_REMOVE_BATCH, "batch", this.BatchSize))
        recordsAffected = command.ExecuteNonQuery();

      return recordsAffected;
    }

    /// <summary>
    /// Called when processing of the issue has finished.
    /// </summary>
    /// <param name="connection">The connection.</param>
    protected override void OnFinish(IDbConnection connection)
    {
      // The Oracle work table is a real table, so it is dropped here once processing ends. The SQL
      // Server variant does not override this step.
      using (var command = DataContext.CreateCommand(connection, VisitorsWithNoVisitsResources.ORA_DROP_TODO_TABLE, CommandType.Text))
        command.ExecuteNonQuery();
    }
  }
}
