using System.Data;
using Sitecore.DMS.Tools.Optimization.Database;

namespace Sitecore.DMS.Tools.Optimization.Issues
{
  #region IncorrectVisitReferenceInPageEventsIssue

  /// <summary>
  /// Issue with incorrect visit references in page events.
  /// </summary>
  internal abstract class IncorrectVisitReferenceInPageEventsIssue : Issue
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
      return IncorrectVisitReferenceInPageEventsResources.ISSUE_NAME;
    }

    /// <summary>
    /// On issue getting description.
    /// </summary>
    /// <returns>
    /// Description of the issue.
    /// </returns>
    protected override string OnGetDescription()
    {
      return IncorrectVisitReferenceInPageEventsResources.ISSUE_DESCRIPTION;
    }

    #endregion
  }


  #endregion

  #region SqlIncorrectVisitReferenceInPageEventsIssue

  /// <summary>
  /// SQL issue with incorrect visit references in page events.
  /// </summary>
  internal class SqlIncorrectVisitReferenceInPageEventsIssue : IncorrectVisitReferenceInPageEventsIssue
  {
    #region Properties

    /// <summary>
    /// Search query string.
    /// </summary>
    protected override string SearchQuery
    {
      get
      {
        return IncorrectVisitReferenceInPageEventsResources.SQL_ANALYSE;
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
      using (var command = DataContext.CreateCommand(connection, IncorrectVisitReferenceInPageEventsResources.SQL_CREATE_TODO_TABLE, CommandType.Text))
      {
        command.ExecuteNonQuery();
      }

      long invalidRecords = 0;
      // The row count from the populate script becomes the number of invalid records, so that
      // script must insert exactly one row per affected record.
      using (IDbCommand command = DataContext.CreateCommand(connection, IncorrectVisitReferenceInPageEventsResources.SQL_POPULATE_TODO_TABLE, CommandType.Text))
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
      using (var command = DataContext.CreateBatchCommand(connection, transaction, IncorrectVisitReferenceInPageEventsResources.SQL_PROCESS_BATCH, "@batch", this.BatchSize))
      {
        command.ExecuteNonQuery();
      }

      long removedRecords = 0;
      // Only the remove count is reported as optimized, so the process script's own row count is
      // ignored.
      using (IDbCommand command = DataContext.CreateBatchCommand(connection, transaction, IncorrectVisitReferenceInPageEventsResources.SQL_REMOVE_BATCH, "@batch", this.BatchSize))
      {
        removedRecords += command.ExecuteNonQuery();
      }

      return removedRecords;
    }

    #endregion
  }

  #endregion

  #region OraIncorrectVisitReferenceInPageEventsIssue

  /// <summary>
  /// Oracle issue with incorrect visit references in page events.
  /// </summary>
  internal class OraIncorrectVisitReferenceInPageEventsIssue : IncorrectVisitReferenceInPageEventsIssue
  {
    #region Properties

    /// <summary>
    /// Search query string.
    /// </summary>
    protected override string SearchQuery
    {
      get
      {
        return IncorrectVisitReferenceInPageEventsResources.ORA_ANALYSE;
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
      using (var command = DataContext.CreateCommand(connection, IncorrectVisitReferenceInPageEventsResources.ORA_DROP_TODO_TABLE, CommandType.Text))
      {
        command.ExecuteNonQuery();
      }

      using (var command = DataContext.CreateCommand(connection, IncorrectVisitReferenceInPageEventsResources.ORA_CREATE_TODO_TABLE, CommandType.Text))
      {
        command.ExecuteNonQuery();
      }

      long invalidRecords = 0;
      using (var command = DataContext.CreateCommand(connection, IncorrectVisitReferenceInPageEventsResources.ORA_POPULATE_TODO_TABLE, CommandType.Text))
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
      // Oracle binds the parameter without the "@" prefix that SQL Server uses; the name must
      // match the placeholder in the Oracle script.
      using (var command = DataContext.CreateBatchCommand(connection, transaction, IncorrectVisitReferenceInPageEventsResources.ORA_PROCESS_BATCH, "batch", this.BatchSize))
      {
        command.ExecuteNonQuery();
      }

      long removedRecords = 0;
      using (var command = DataContext.CreateBatchCommand(connection, transaction, IncorrectVisitReferenceInPageEventsResources.ORA_REMOVE_BATCH, "batch", this.BatchSize))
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
      using (var command = DataContext.CreateCommand(connection, IncorrectVisitReferenceInPageEventsResources.ORA_DROP_TODO_TABLE, CommandType.Text))
      {
        command.ExecuteNonQuery();
      }
    }

    #endregion
  }

  #endregion
}
