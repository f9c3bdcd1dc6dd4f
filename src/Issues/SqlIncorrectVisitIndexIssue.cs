/*
 * Finds and repairs wrong visit indexes on SQL Server in two phases. OnPrepare builds a work
 * table, fills it with the visits to fix and returns how many rows it queued. Each OnProcessBatch
 * call then repairs and removes up to BatchSize of those rows within the caller's transaction.
 */
using Sitecore.DMS.Tools.Optimization.Database;
using System.Data;

namespace Sitecore.DMS.Tools.Optimization.Issues
{
  class SqlIncorrectVisitIndexIssue : IncorrectVisitIndexIssue
  {
    protected override string SearchQuery
    {
      get
      {
        return IncorrectVisitIndexResources.SQL_ANALYSE;
      }
    }
    // End SearchQuery

    protected override long OnPrepare(IDbConnection connection)
    {
      using (IDbCommand command = DataContext.CreateCommand(connection, IncorrectVisitIndexResources.SQL_CREATE_TODO_TABLE, CommandType.Text))
        command.ExecuteNonQuery();

      long rows = 0L;

      // The populate script's affected row count is the number of work rows queued, widened from
      // int to long.
      using (IDbCommand command = DataContext.CreateCommand(connection, IncorrectVisitIndexResources.SQL_POPULATE_TODO_TABLE, CommandType.Text))
        rows = command.ExecuteNonQuery();

      return rows;
    }
    // End OnPrepare

    protected override long OnProcessBatch(IDbConnection connection, IDbTransaction transaction)
    {
      using (IDbCommand command = DataContext.CreateBatchCommand(connection, transaction, IncorrectVisitIndexResources.SQL_PROCESS_BATCH, "@batch", BatchSize))
        command.ExecuteNonQuery();

      long rows = 0L;

      // Removal follows processing in the same transaction, so a rollback undoes both; the result
      // counts work rows removed, not visits changed.
      using (IDbCommand command = DataContext.CreateBatchCommand(connection, transaction, IncorrectVisitIndexResources.SQL_REMOVE_BATCH, "@batch", BatchSize))
        rows += command.ExecuteNonQuery();

      return rows;
    }
    // End OnProcessBatch
  }
}
