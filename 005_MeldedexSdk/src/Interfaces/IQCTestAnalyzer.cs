using Meldedex.Common.Domain;
using Meldedex.Common.Enums;

namespace Meldedex.Sdk.Interfaces;

/// <summary>
/// Negative tests are checked only against a fixed range. Positive tests must also fall near the
/// target score when one is given.
/// </summary>
public interface IQCTestAnalyzer
{
    /// <summary>
    /// Calculates QC test result depending on test type and its score
    /// </summary>
    /// <param name="targetScore">Negative and calibration tests have an empty TargetScore</param>
    TestResult GetQCTestResult(QCUserTest userTest, int? targetScore);
    /// <summary>
    /// Calculates user status depending on his test history after last/current test
    /// </summary>
    QualityControlUserStatus GetQCUserStatus(IEnumerable<QCUserTest> userTests);
    /// <summary>
    /// Calculates target test score depending on successful / non successful tests history
    /// </summary>
    int? GetTargetTestScore(IReadOnlyCollection<QCUserTest> positiveUserTests);
}
