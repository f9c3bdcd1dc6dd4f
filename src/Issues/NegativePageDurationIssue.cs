using Sitecore.DMS.Tools.Optimization.Database;
using System.Data;

namespace Sitecore.DMS.Tools.Optimization.Issues
{
  #region NegativePageDurationIssue

  /// <summary>
  /// Issue with negative page duration.
  /// </summary>
  internal abstract class NegativePageDurationIssue :Issue
  {
    #region Methods

    /// <summary>
    /// On issue getting name.
    /// </summary>
    /// <returns>
    /// Name of the issue.
    /// </returns>
    protected override string OnGetName()
    {
      return NegativePageDurationResources.ISSUE_NAME;
    }

    /// <summary>
    /// On issue getting description.
    /// </summary>
    /// <returns>
    /// Description of the issue.
    /// </returns>
    protected override string OnGetDescription()
    {
      return NegativePageDurationResources.ISSUE_DESCRIPTION;
    }

    #endregion
  }

  #endregion

  #region SqlNegativePageDurationIssue

  /// <summary>
  /// SQL issue with negative page duration.
  /// </summary>
  internal class SqlNegativePageDurationIssue : NegativePageDurationIssue
  {
    #region Properties

    /// <summary>
    /// Search query string.
    /// </summary>
    protected override string SearchQuery
    {
      get
      {
        return NegativePageDurationResources.SQL_ANALYSE;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// On prepare for processing.
    /// </summary>
    /// <param name="connection">Database connection.</param>
    /// <returns>Number of invalid records.</returns>
    protected override long OnPrepare(IDbConnection connection)
    {
      // As in the other SQL issues, only creation happens here; the SQL variant has no finish step
      // that drops the table.
      using (var command = DataContext.CreateCommand(connection, NegativePageDurationResources.SQL_CREATE_TODO_TABLE, CommandType.Text))
      {
        command.ExecuteNonQuery();
      }

      long invalidRecords = 0;
      // The populate script's affected row count is taken as the number of records with negative
      // durations.
      using (var command = DataContext.CreateCommand(connection, NegativePageDurationResources.SQL_POPULATE_TODO_TABLE, CommandType.Text))
      {
        invalidRecords = command.ExecuteNonQuery();
      }

      return invalidRecords;
    }

    /// <summary>
    /// On process batch.
    /// </summary>
    /// <param name="connection">Database connection.</param>
    /// <param name="transaction">Transaction.</param>
    /// <returns>Number of optimized records.</returns>
    protected override long OnProcessBatch(IDbConnection connection, IDbTransaction transaction)
    {
      using (var command = DataContext.CreateBatchCommand(connection, transaction, NegativePageDurationResources.SQL_PROCESS_BATCH, "@batch", this.BatchSize))
      {
        command.ExecuteNonQuery();
      }

      long removedRecords = 0;
      using (var command = DataContext.CreateBatchCommand(connection, transaction, NegativePageDurationResources.SQL_REMOVE_BATCH, "@batch", this.BatchSize))
      {
        removedRecords += command.ExecuteNonQuery();
      }

      return removedRecords;
    }

    #endregion
  }

  #endregion

  #region OraNegativePageDurationIssue

  /// <summary>
  /// Oracle issue with negative page duration.
  /// </summary>
  internal class OraNegativePageDurationIssue : NegativePageDurationIssue
  {
    #region Properties

    /// <summary>
    /// Search query string.
    /// </summary>
    protected override string SearchQuery
    {
      get
      {
        return NegativePageDurationResources.ORA_ANALYSE;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// On prepare for processing.
    /// </summary>
    /// <param name="connection">Database connection.</param>
    /// <returns>Number of invalid records.</returns>
    protected override long OnPrepare(IDbConnection connection)
    {
      // Dropping first makes a rerun after a failure possible, because the create step would
      // otherwise hit an existing table.
      using (var command = DataContext.CreateCommand(connection, NegativePageDurationResources.ORA_DROP_TODO_TABLE, CommandType.Text))
      {
        command.ExecuteNonQuery();
      }

      using (var command = DataContext.CreateCommand(connection, NegativePageDurationResources.ORA_CREATE_TODO_TABLE, CommandType.Text))
      {
        command.ExecuteNonQuery();
      }

      long invalidRecords = 0;
      using (var command = DataContext.CreateCommand(connection, NegativePageDurationResources.ORA_POPULATE_TODO_TABLE, CommandType.Text))
      {
        invalidRecords = command.ExecuteNonQuery();
      }

      return invalidRecords;
    }

    /// <summary>
    /// On process batch.
    /// </summary>
    /// <param name="connection">Database connection.</param>
    /// <param name="transaction">Transaction.</param>
    /// <returns>Number of optimized records.</returns>
    protected override long OnProcessBatch(IDbConnection connection, IDbTransaction transaction)
    {
      // The parameter is named "batch" without a prefix because Oracle scripts bind by that name.
      using (var command = DataContext.CreateBatchCommand(connection, transaction, NegativePageDurationResources.ORA_PROCESS_BATCH, "batch", this.BatchSize))
      {
        command.ExecuteNonQuery();
      }

      long removedRecords = 0;
      using (var command = DataContext.CreateBatchCommand(connection, transaction, NegativePageDurationResources.ORA_REMOVE_BATCH, "batch", this.BatchSize))
      {
        removedRecords = command.ExecuteNonQuery();
      }

      return removedRecords;
    }

    /// <summary>
    /// On batch processing finish.
    /// </summary>
    /// <param name="connection">Database connection.</param>
    protected override void OnFinish(IDbConnection connection)
    {
      using (var command = DataContext.CreateCommand(connection, NegativePageDurationResources.ORA_DROP_TODO_TABLE, CommandType.Text))
      {
        command.ExecuteNonQuery();
      }
    }

    #endregion
  }

  #endregion
}
