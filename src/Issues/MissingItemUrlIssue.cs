using System.Data;
using Sitecore.DMS.Tools.Optimization.Database;

namespace Sitecore.DMS.Tools.Optimization.Issues
{
  #region MissingItemUrlIssue

  /// <summary>
  /// Issue with missing item url.
  /// </summary>
  internal abstract class MissingItemUrlIssue : Issue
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
      return MissingItemUrlResources.ISSUE_NAME;
    }

    /// <summary>
    /// On issue getting description.
    /// </summary>
    /// <returns>
    /// Description of the issue.
    /// </returns>
    protected override string OnGetDescription()
    {
      return MissingItemUrlResources.ISSUE_DESCRIPTION;
    }

    #endregion
  }

  #endregion

  #region SqlMissingItemUrlIssue

  /// <summary>
  /// SQL issue with missing item url.
  /// </summary>
  internal class SqlMissingItemUrlIssue : MissingItemUrlIssue
  {
    #region Properties

    /// <summary>
    /// Search query string.
    /// </summary>
    protected override string SearchQuery
    {
      get
      {
        return MissingItemUrlResources.SQL_ANALYSE;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Prepares processing.
    /// </summary>
    /// <param name="connection">Connection.</param>
    /// <returns>Prepare errors.</returns>
    protected override long OnPrepare(IDbConnection connection)
    {
      return 1;
    }

    /// <summary>
    /// Processes single batch.
    /// </summary>
    /// <param name="connection">Connection.</param>
    /// <param name="transaction">Transaction.</param>
    /// <returns>Number of optimized records in batch.</returns>
    protected override long OnProcessBatch(IDbConnection connection, IDbTransaction transaction)
    {
      long processed = 0;
      // The process script sets the Url of every fixable item in one statement, so one pass does
      // all the work.
      using (var command = DataContext.CreateCommand(connection, transaction, MissingItemUrlResources.SQL_PROCESS, CommandType.Text))
      {
        processed = command.ExecuteNonQuery();
      }

      // A return of -1 signals that there is nothing left to do; returning 0 instead would be
      // treated as an ordinary empty batch.
      if (processed == 0)
      {
        // nothing was optimized, we are done.
        return -1;
      }

      return processed;
    }

    #endregion
  }

  #endregion

  #region OraMissingItemUrlIssue

  /// <summary>
  /// Oracle issue with missing item url.
  /// </summary>
  internal class OraMissingItemUrlIssue : MissingItemUrlIssue
  {
    #region Properties

    /// <summary>
    /// Search query string.
    /// </summary>
    protected override string SearchQuery
    {
      get
      {
        return MissingItemUrlResources.ORA_ANALYSE;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Prepares processing.
    /// </summary>
    /// <param name="connection">Connection.</param>
    /// <returns>Prepare errors.</returns>
    protected override long OnPrepare(IDbConnection connection)
    {
      return 1;
    }

    /// <summary>
    /// Processes single batch.
    /// </summary>
    /// <param name="connection">Connection.</param>
    /// <param name="transaction">Transaction.</param>
    /// <returns>Number of optimized records in batch.</returns>
    protected override long OnProcessBatch(IDbConnection connection, IDbTransaction transaction)
    {
      long processed = 0;
      using (var command = DataContext.CreateCommand(connection, transaction, MissingItemUrlResources.ORA_PROCESS, CommandType.Text))
      {
        processed = command.ExecuteNonQuery();
      }

      if (processed == 0)
      {
        // nothing was optimized, we are done.
        return -1;
      }

      return processed;
    }

    #endregion
  }

  #endregion
}
