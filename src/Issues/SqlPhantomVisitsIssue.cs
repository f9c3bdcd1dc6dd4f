/*
 * Fixes phantom visits with SQL Server statements. OnPrepare creates and fills a work table, and
 * each batch processes and then removes up to BatchSize rows in the base class's transaction. The
 * number of removed rows advances the loop until the prepared total is reached.
 */
using Sitecore.DMS.Tools.Optimization.Database;
using System.Data;

namespace Sitecore.DMS.Tools.Optimization.Issues
{
  class SqlPhantomVisitsIssue : PhantomVisitsIssue
  {
    protected override string SearchQuery
    {
      get
      {
        return PhantomVisitsResources.SQL_ANALYSE;
      }
    }
    // End SearchQuery

    protected override long OnPrepare(IDbConnection connection)
    {
      // The table is created without a prior drop, and there is no OnFinish cleanup here.
      using (IDbCommand command = DataContext.CreateCommand(connection, PhantomVisitsResources.SQL_CREATE_TODO_TABLE, CommandType.Text))
        command.ExecuteNonQuery();

      long rows = 0L;

      // This affected-row count becomes the maximum for the batch loop.
      using (IDbCommand command = DataContext.CreateCommand(connection, PhantomVisitsResources.SQL_POPULATE_TODO_TABLE, CommandType.Text))
        rows = command.ExecuteNonQuery();

      return rows;
    }
    // End OnPrepare

    protected override long OnProcessBatch(IDbConnection connection, IDbTransaction transaction)
    {
      // Processing runs first, so the rows it used are removed only after they have been handled.
      using (IDbCommand command = DataContext.CreateBatchCommand(connection, transaction, PhantomVisitsResources.SQL_PROCESS_BATCH, "@batch", BatchSize))
        command.ExecuteNonQuery();

      long rows = 0L;

      // The removal count becomes this batch's progress.
      using (IDbCommand command = DataContext.CreateBatchCommand(connection, transaction, PhantomVisitsResources.SQL_REMOVE_BATCH, "@batch", BatchSize))
        rows += command.ExecuteNonQuery();

      return rows;
    }
    // End OnProcessBatch

  }
}
