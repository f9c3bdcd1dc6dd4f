using System;

namespace Sitecore.DMS.Tools.Optimization.Database
{
  /// <summary>
  /// Progress of a fix: its status text, the number of rows it works through and how many are done.
  /// </summary>
  public class ProgressEventArgs : EventArgs
  {
    private readonly string m_Status;
    private readonly long m_Maximum;
    private readonly long m_Completed;

    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressEventArgs"/> class.
    /// </summary>
    /// <param name="status">The status text.</param>
    /// <param name="maximum">The number of rows the fix works through.</param>
    /// <param name="completed">The number of rows done so far.</param>
    public ProgressEventArgs(string status, long maximum, long completed)
    {
      this.m_Status = status;
      this.m_Maximum = maximum;
      this.m_Completed = completed;
    }

    /// <summary>
    /// Gets the status text.
    /// </summary>
    public string Status
    {
      get
      {
        return this.m_Status;
      }
    }

    /// <summary>
    /// Gets the number of rows the fix works through.
    /// </summary>
    public long Maximum
    {
      get
      {
        return this.m_Maximum;
      }
    }

    /// <summary>
    /// Gets the number of rows done so far.
    /// </summary>
    public long Completed
    {
      get
      {
        return this.m_Completed;
      }
    }
  }
}
