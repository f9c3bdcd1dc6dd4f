namespace Sitecore.DMS.Tools.Optimization
{
  /// <summary>
  /// Findings of analysing an issue in the DMS database.
  /// </summary>
  [System.Diagnostics.DebuggerDisplay("Entries = {Entries}; Affected = {Affected}; Fixable = {Fixable}")]
  public class Findings
  {
    private readonly string m_Name;

    // note: the variable is used to pass info if the issue is valid or not.
    private readonly bool m_IsApplicable;

    /// <summary>
    /// A null entry count means the analysis produced no totals; ToString then reports "Not
    /// initialized." while still applicable.
    /// </summary>
    private readonly long? m_Entries;
    private readonly long? m_Affected;
    private readonly long? m_Fixable;
    private string m_Message;

    public bool IsApplicable
    {
      get
      {
        return this.m_IsApplicable;
      }
    }

    public string Name
    {
      get
      {
        return this.m_Name;
      }
    }

    public bool IsIssuePresent
    {
      get
      {
        // Null or zero affected counts both mean no issue, so callers need not check for null
        // themselves.
        return this.Affected != null && 0 < this.Affected.Value;
      }
    }

    public bool IsFixable
    {
      get
      {
        return this.Fixable != null && 0 < this.Fixable.Value;
      }
    }

    /// <summary>
    /// Gets total number of entries that were inspected during the issues analysis.
    /// </summary>
    public long? Entries
    {
      get
      {
        return this.m_Entries;
      }
    }

    /// <summary>
    /// Gets number of entries that are found to be invalid/incorrect and needs to be fixed in order for the issues to be resolved.
    /// </summary>
    public long? Affected
    {
      get
      {
        return this.m_Affected;
      }
    }

    /// <summary>
    /// Gets number of entries that could be fixed/optimized.
    /// </summary>
    public long? Fixable
    {
      get
      {
        return this.m_Fixable;
      }
    }

    /// <summary>
    /// Gets a text that the issue sets after analysis, or null.
    /// </summary>
    public string Message
    {
      get
      {
        return this.m_Message;
      }
      internal set
      {
        this.m_Message = value;
      }
    }

    /// <summary>
    /// Gets percentage of affected entries.
    /// </summary>
    public double? Percentage
    {
      get
      {
        double? percentage = null;
        if (this.Entries != null && this.Affected != null)
        {
          // With 2000 entries and 50 affected the result is 50 / 20 = 2.5 percent; zero entries
          // give infinity or NaN rather than an exception.
          percentage = this.Affected / (this.Entries / 100d);
        }
        return percentage;
      }
    }

    /// <summary>
    /// This constructor marks the issue as not applicable and leaves all counts null.
    /// </summary>
    internal Findings(string name)
    {
      this.m_IsApplicable = false;
      this.m_Name = name;
    }

    internal Findings(
      string name,
      long? entries,
      long? affected,
      long? fixable)
    {
      this.m_IsApplicable = true;
      this.m_Name = name;
      this.m_Entries = entries;
      this.m_Affected = affected;
      this.m_Fixable = fixable;
    }

    public override string ToString()
    {
      var text = "Not applicable.";
      if (this.IsApplicable)
      {
        if (this.Entries != null)
        {
          text = string.Format(
            "{0} entries inspected",
            this.Entries);

          if (this.IsIssuePresent)
          {
            // Null counts are shown as 0 so the message always formats.
            text += string.Format(
              ", {0} errors found ({1:F2}%), {2} entries can be fixed.",
              this.Affected ?? 0,
              this.Percentage ?? 0d,
              this.Fixable ?? 0);
          }
          else
          {
            text += string.Format(
              ", no errors found.");
          }
        }
        else
        {
          text = "Not initialized.";
        }
      }

      return text;
    }
  }
}
