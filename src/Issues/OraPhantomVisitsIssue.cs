/*
 * Fixes phantom visits with Oracle statements by way of a work table: OnPrepare drops it,
 * recreates it and fills it, each batch processes and then removes rows from it, and OnFinish
 * drops it again. The count of removed rows drives the base loop's progress.
 */
using Sitecore.DMS.Tools.Optimization.Database;
using System.Data;

namespace Sitecore.DMS.Tools.Optimization.Issues
{
  class OraPhantomVisitsIssue : PhantomVisitsIssue
  {
    protected override string SearchQuery
    {
      get
      {
        return PhantomVisitsResources.ORA_ANALYSE;
      }
    }
    // End SearchQuery

    protected override long OnPrepare(IDbConnection connection)
    {
      // The drop runs before the create, so a work table left behind by an earlier run is replaced
      // rather than reused.
      using (IDbCommand command = DataContext.CreateCommand(connection, PhantomVisitsResources.ORA_DROP_TODO_TABLE, CommandType.Text))
        command.ExecuteNonQuery();

      using (IDbCommand command = DataContext.CreateCommand(connection, PhantomVisitsResources.ORA_CREATE_TODO_TABLE, CommandType.Text))
        command.ExecuteNonQuery();

      long rows = 0L;

      // The fill statement's affected-row count becomes the maximum for the batch loop.
      using (IDbCommand command = DataContext.CreateCommand(connection, PhantomVisitsResources.ORA_POPULATE_TODO_TABLE, CommandType.Text))
        rows = command.ExecuteNonQuery();

      return rows;
    }
    // End OnPrepare

    protected override long OnProcessBatch(IDbConnection connection, IDbTransaction transaction)
    {
      // The parameter name is "batch" without the "@" prefix that the SQL Server variants use.
      using (IDbCommand command = DataContext.CreateBatchCommand(connection, transaction, PhantomVisitsResources.ORA_PROCESS_BATCH, "batch", BatchSize))
        command.ExecuteNonQuery();

      long rows = 0L;

      // The removal's row count, not the processing count, is reported as the progress of this
      // batch.
      using (IDbCommand command = DataContext.CreateBatchCommand(connection, transaction, PhantomVisitsResources.ORA_REMOVE_BATCH, "batch", BatchSize))
        rows = command.ExecuteNonQuery();

      return rows;
    }
    // End OnProcessBatch

    protected override void OnFinish(IDbConnection connection)
    {
      // Dropping the work table here runs from the base class's finally block, so it happens after
      // a failure too.
      using (IDbCommand command = DataContext.CreateCommand(connection, PhantomVisitsResources.ORA_DROP_TODO_TABLE, CommandType.Text))
        command.ExecuteNonQuery();
    }
    // End OnFinish
  }
}
