using System.Data;
using Sitecore.DMS.Tools.Optimization.Database;

namespace Sitecore.DMS.Tools.Optimization.Issues
{
  /// <summary>
  /// Issue of pages with incorrect page index.
  /// </summary>
  abstract class IncorrectPageIndexIssue : Issue
  {
    #region Fields
    private const int BATCH_SIZE = 16;

    protected override int BatchSize
    {
      get
      {
        return BATCH_SIZE;
      }
    }

    protected override string OnGetName()
    {
      return IncorrectPageIndexResources.ISSUE_NAME;
    }

    protected override string OnGetDescription()
    {
      return IncorrectPageIndexResources.ISSUE_DESCRIPTION;
    }

    #endregion
  }

  /// <summary>
  /// SQL issue of pages with incorrect page index.
  /// </summary>  
  class SqlIncorrectPageIndexIssue : IncorrectPageIndexIssue
  {
    #region Properties

    protected override string SearchQuery
    {
      get { return IncorrectPageIndexResources.SQL_ANALYSE; }
    }

    #endregion

    #region Methods

    protected override long OnPrepare(IDbConnection connection)
    {
      // The table must be created before the populate script can fill it. Neither command is given
      // a transaction.
      using (var command = DataContext.CreateCommand(connection, IncorrectPageIndexResources.SQL_CREATE_TODO_TABLE, CommandType.Text))
      {
        command.ExecuteNonQuery();
      }

      long invalidRecords = 0;
      using (var command = DataContext.CreateCommand(connection, IncorrectPageIndexResources.SQL_POPULATE_TODO_TABLE, CommandType.Text))
      {
        // The populate script's affected-row count becomes the number of invalid records.
        invalidRecords = command.ExecuteNonQuery();
      }

      return invalidRecords;
    }

    protected override long OnProcessBatch(IDbConnection connection, IDbTransaction transaction)
    {
      // This script's row count is discarded.
      using (var command = DataContext.CreateBatchCommand(connection, transaction, IncorrectPageIndexResources.SQL_PROCESS_BATCH, "@batch", this.BatchSize))
      {
        command.ExecuteNonQuery();
      }

      long removedRecords = 0;
      using (var command = DataContext.CreateBatchCommand(connection, transaction, IncorrectPageIndexResources.SQL_REMOVE_BATCH, "@batch", this.BatchSize))
      {
        // Only rows affected by the remove script count toward the result.
        removedRecords += command.ExecuteNonQuery();
      }

      return removedRecords;
    }

    #endregion
  }
}
