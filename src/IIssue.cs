using System;
using Sitecore.DMS.Tools.Optimization.Database;

namespace Sitecore.DMS.Tools.Optimization
{
  /// <summary>
  /// Defines issue interface.
  /// </summary>
  public interface IIssue
  {
    /// <summary>
    /// Occurs when an issue reports change in status.
    /// </summary>
    event EventHandler<ProgressEventArgs> Progress;
    
    /// <summary>
    /// Gets the issue name.
    /// </summary>
    string Name { get; }
    
    /// <summary>
    /// Gets the issue description.
    /// </summary>
    string Description { get; }
    
    /// <summary>
    /// Search for objects affected by the issue.
    /// </summary>
    Findings Analyse(DataContext context);
    
    /// <summary>
    /// Fixes the issue.
    /// </summary>
    long Fix(DataContext context);
  }
}
