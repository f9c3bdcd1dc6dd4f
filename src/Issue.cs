/*
 * Provides the shared workflow for a data issue that is first analysed and then fixed in batches.
 * Analyse runs the subclass's SearchQuery through the DataContext, or returns empty Findings when
 * IsApplicable is false. Fix opens one connection, gets a total from OnPrepare, and calls
 * OnProcessBatch until the completed count reaches that total, committing each batch in its own
 * transaction. Temporary errors are retried, OnFinish always runs, and Progress events report the
 * start, each batch and the end. Name and Description are fetched once from the subclass hooks and
 * cached.
 */
using Sitecore.DMS.Tools.Optimization.Database;
using System;
using System.Diagnostics;
using System.Threading;
using System.Data;

namespace Sitecore.DMS.Tools.Optimization
{
  abstract class Issue : IIssue
  {
    /// <summary>
    /// Raised at the start, after preparation, after each batch and when finishing, carrying the
    /// status text, the current maximum and the completed count.
    /// </summary>
    public event EventHandler<ProgressEventArgs> Progress;

    /// <summary>
    /// Retry cap per batch: attempts run from 0 and a retry is allowed while attempts &lt; 16, so
    /// the 17th consecutive failure of one batch is rethrown.
    /// </summary>
    const int DEFAULT_ATTEMPTS = 16;
    /// <summary>
    /// Pause in milliseconds between retries of a failed batch.
    /// </summary>
    const int DEFAULT_DELAY = 100;
    /// <summary>
    /// Rows per batch handed to the subclass commands unless BatchSize is overridden.
    /// </summary>
    const int DEFAULT_BATCH_SIZE = 64;

    protected abstract string SearchQuery
    {
      get;
    }

    public string Name
    {
      get
      {
        // If OnGetName returns null, nothing is cached and the hook runs again on every read.
        if (m_Name == null)
          m_Name = OnGetName();
        return m_Name;
      }
    }
    // End Name

    public string Description
    {
      get
      {
        if (m_Description == null)
          m_Description = OnGetDescription();
        return m_Description;
      }
    }
    // End Description

    protected virtual int BatchSize
    {
      get
      {
        return DEFAULT_BATCH_SIZE;
      }
    }

    public Findings Analyse(DataContext context)
    {
      if (context == null)
        throw new ArgumentNullException("context");

      bool isApplicable = IsApplicable(context);

      // Initialize findings object
      Findings findings = null;

      // A non-applicable issue still yields Findings carrying its name, so callers never receive
      // null from this check.
      if (isApplicable)
        findings = OnAnalyse(context);
      else
        findings = new Findings(Name);

      return findings;
    }

    public long Fix(DataContext context)
    {
      if (context == null)
        throw new ArgumentNullException("context");

      return OnFix(context);
    }

    protected abstract string OnGetName();

    protected abstract string OnGetDescription();

    protected void RaiseProgressEvent(string status, long maximum, long completed)
    {
      // With no subscribers, no argument object is built.
      if (Progress != null)
      {
        // Instantiate event argument object
        ProgressEventArgs args = new ProgressEventArgs(
          status,
          maximum,
          completed
        );

        // Exceptions from handlers are written to the trace and swallowed, so a failing subscriber
        // never interrupts a fix between batches.
        try
        {
          // Fire events
          Progress(this, args);
        }
        catch (Exception exception)
        {
          Trace.Write("ERROR: ");
          Trace.WriteLine(exception.Message);
        }
      }
    }
    // End RaiseProgressEvent

    protected virtual bool IsApplicable(DataContext context)
    {
      return true;
    }

    protected virtual Findings OnAnalyse(DataContext context)
    {
      Findings findings = null;

      // The command and connection are both disposed before the findings are returned.
      using (IDbConnection connection = context.CreateConnection())
      using (IDbCommand command = DataContext.CreateCommand(connection, SearchQuery, CommandType.Text))
      {
        findings = context.ExecuteDataQualityQuery(this.Name, command);
      }

      return findings;
    }

    protected virtual long OnFix(DataContext context)
    {
      RaiseProgressEvent(
        IssueResources.STATUS_INITIALIZING,
        0L,
        0L
      );

      long rows = 0L;

      // Open new database connection
      using (IDbConnection connection = context.CreateConnection())
      {
        // The value OnPrepare returns is the loop bound: a result of 0 skips the loop, but the
        // finishing event and OnFinish still run.
        long maximum = OnPrepare(connection);
        long completed = 0L;

        RaiseProgressEvent(
          IssueResources.STATUS_PROCESSING,
          maximum,
          completed
        );

        try
        {
          // Ends once completed reaches maximum, or when a batch returns -1, which sets maximum to
          // 0.
          while (completed < maximum)
          {
            // The retry budget is reset for every batch.
            var attempts = 0;
            var retry = false;

            do
            {
              // Each batch commits on its own, so batches that were already committed stay applied
              // if a later one fails.
              using (IDbTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted))
              {
                try
                {
                  var affectedRows = OnProcessBatch(connection, transaction);

                  transaction.Commit();

                  // ADO.NET's ExecuteNonQuery returns -1 when it reports no row count, so -1 stops
                  // the loop. Example: maximum 200 with batches of 64 gives completed 64, 128, 192
                  // and then 200.
                  if (affectedRows != -1)
                    completed += affectedRows;
                  else
                    maximum = 0L;

                  retry = false;
                }
                catch (Exception ex)
                {
                  transaction.Rollback();
                  // Only errors that the context classes as temporary are retried; any other error
                  // is rethrown at once after the rollback.
                  retry = context.IsTemporaryErrorCondition(ex);

                  // retry only these types of exceptions, throw others straight away
                  if (retry && attempts < DEFAULT_ATTEMPTS)
                  {
                    Trace.WriteLine(string.Format("ATTEMPT {0} FAILED: {1}", attempts, ex.Message));
                    attempts++;
                    Thread.Sleep(DEFAULT_DELAY);
                  }
                  else
                    throw;
                }
              }
            }
            while (retry);

            RaiseProgressEvent(
              IssueResources.STATUS_PROCESSING,
              maximum,
              completed
            );

          }
        }
        finally
        {
          // Runs even when a batch error propagates, so cleanup in OnFinish happens on both
          // success and failure.
          RaiseProgressEvent(
            IssueResources.STATUS_FINISHING,
            maximum,
            completed
          );

          OnFinish(connection);
        }

        // The result is the sum of the rows the batches reported, and it can differ from the
        // maximum that OnPrepare returned.
        rows = completed;
      }

      return rows;
    }

    /// <summary>
    /// By default there is no cleanup step.
    /// </summary>
    protected virtual void OnFinish(IDbConnection connection)
    {
    }

    /// <summary>
    /// Must return the number of rows the batch loop will work through.
    /// </summary>
    protected abstract long OnPrepare(IDbConnection connection);

    /// <summary>
    /// Must return the rows completed by this batch, or -1 to end the loop, and must use the given
    /// transaction so the batch can be rolled back.
    /// </summary>
    protected abstract long OnProcessBatch(IDbConnection connection, IDbTransaction transaction);

    private string m_Name;
    private string m_Description;
  }
}
