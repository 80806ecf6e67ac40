using Meldedex.Common.Constants;
using Meldedex.Common.Domain;
using Meldedex.Common.Enums;
using Meldedex.Sdk.Interfaces;

namespace Meldedex.Sdk;

/// <summary>
/// Scores single quality-control tests and works out a user's quality-control status and target
/// score from their test history.
/// </summary>
public class QCTestAnalyzer : IQCTestAnalyzer
{
    /// <summary>
    /// Only Positive and Negative test types are scored. Any other value throws.
    /// </summary>
    public TestResult GetQCTestResult(QCUserTest userTest, int? targetScore)
        => userTest.TestType switch
        {
            QualityControlTestType.Positive => GetPositiveQCTestResult(userTest, targetScore),
            QualityControlTestType.Negative => GetNegativeQCTestResult(userTest),
            _ => throw new ArgumentOutOfRangeException(nameof(userTest), "Unknown test type")
        };

    /// <summary>
    /// Only positive tests count toward the status. Negative tests in the history are ignored.
    /// </summary>
    public QualityControlUserStatus GetQCUserStatus(IEnumerable<QCUserTest> allUserTests)
    {
        var positiveUserTests = allUserTests
            .Where(x => x.TestType == QualityControlTestType.Positive)
            .ToList();
        
        //if user has no positive tests or only one, result is Disqualified if any failed, otherwise ConditionallyQualified
        if (positiveUserTests.Count <= 1)
            return positiveUserTests.Any(x => x.Result == TestResult.Fail) 
                ? QualityControlUserStatus.Disqualified 
                : QualityControlUserStatus.ConditionallyQualified;
        
        // Returns up to 3 passed tests that fall close enough together in time and score. A passed
        // test with no close neighbours still comes back on its own.
        var bestResults = GetQualifyingTests(positiveUserTests);
        
        // With two positive tests, both must qualify together to stay ConditionallyQualified.
        if (positiveUserTests.Count < Consts.QualifyingTestCount) //means user doesn't have all 3 tests
            return bestResults.Count == positiveUserTests.Count
                ? QualityControlUserStatus.ConditionallyQualified
                : QualityControlUserStatus.Disqualified;
            
        //if user has all 3 tests
        return bestResults.Count == Consts.QualifyingTestCount 
            ? QualityControlUserStatus.Qualified 
            : QualityControlUserStatus.Disqualified;
    }
    
    /// <summary>
    /// The target is the middle score of the earliest qualifying tests. For example, scores 18, 25
    /// and 22 give 22.
    /// </summary>
    public int? GetTargetTestScore(IReadOnlyCollection<QCUserTest> positiveUserTests)
    {
        // Qualifying tests are already in date order, and there are at most 3 of them.
        var qualifyingTests = GetQualifyingTests(positiveUserTests);
        
        //if there are not qualifying tests, we can't calculate target score
        if (!qualifyingTests.Any()) return null;
        
        //take the 3 earliest qualifying tests
        var earliestQualifyingTests = qualifyingTests
            .OrderBy(x => x.TestDateTime)
            .Take(Consts.QualifyingTestCount);
        
        //sort by score, and take 2d ordered (middle) test as target score
        var sortedByScore = earliestQualifyingTests
            .OrderBy(x => x.Score).ToList();
        // The middle score in score order, not in date order: index 1 of two or three tests, the
        // only one of one.
        var middleTest = sortedByScore[sortedByScore.Count / 2];

        return middleTest.Score;
    }

    /// <summary>
    /// Passes only for scores from -4 to 4, both ends included.
    /// </summary>
    private static TestResult GetNegativeQCTestResult(QCUserTest userTest)
        => userTest.Score is >= Consts.NegativeControlThresholdMin and <= Consts.NegativeControlThresholdMax ? TestResult.Pass : TestResult.Fail;

    private static TestResult GetPositiveQCTestResult(QCUserTest userTest, int? targetScore)
    {
        var testScore = userTest.Score;
        
        // With no target score, only the fixed score range decides the result.
        var targetScoreSatisfied = true;
        
        // The difference must be strictly under 10. With a target of 20, scores 11 to 29 pass, and
        // 10 or 30 fail.
        if (targetScore.HasValue)
        {
            //don't need to compare with lower boundary, because of equal to upper boundary value
            targetScoreSatisfied = Math.Abs(targetScore.Value - testScore) < 10;
        }
        
        // Both ends of the range are included, so scores of 5 and 40 pass.
        var qcTestConditionSatisfied = testScore is >= Consts.PositiveTestThresholdMin and <= Consts.PositiveTestThresholdMax;

        return qcTestConditionSatisfied && targetScoreSatisfied
            ? TestResult.Pass
            : TestResult.Fail;
    }

    /// <summary>
    /// The input must be sorted by date so that each candidate is compared only with tests after
    /// it.
    /// </summary>
    private static List<QCUserTest> GetQualifyingTests(IEnumerable<QCUserTest> positiveUserTests)
    {
        var successfulTests = positiveUserTests
            .Where(x => x.Result == TestResult.Pass)
            .OrderBy(x => x.TestDateTime)
            .ToList();
            
        // Fewer than 3 passed tests lowers the bar. With one passed test, that test qualifies
        // alone.
        var maximumTestsFound = Math.Min(Consts.QualifyingTestCount, successfulTests.Count);
        
        var bestResults = new List<QCUserTest>();
        // The first test in date order that has enough close neighbours wins. Later candidates are
        // never tried.
        for (var i = 0; i < successfulTests.Count; i++)
        {
            // Every neighbour is compared with this test only, not with each other. Scores of 10
            // and 30 both qualify beside 20.
            var firstTest = successfulTests[i];
            
            //don't forget about trailing tests, starting from first one + 1.
            var laterTests = successfulTests.Skip(i + 1);
            //keep only tests within the time range after the first
            var testsInTimeRange = laterTests.Where(laterTest =>
                (laterTest.TestDateTime - firstTest.TestDateTime).TotalHours < Consts.QCUserQualificationPeriodInHours);
            //check score in range
            var testsInScoreRange =
                testsInTimeRange.Where(x => Math.Abs(firstTest.Score - x.Score) <= Consts.QCUserQualificationScoreRange);

            var testsInRange = testsInScoreRange.ToList();
            
            //not enough tests in range for this one, try the next
            if (testsInRange.Count < maximumTestsFound - 1)
                continue;
            // If there are more than 2 neighbours, only the earliest survive the final Take(3).
            bestResults = testsInRange
                .ToList();
            //insert first test at the beginning, due to the fact it's the first in sequence
            bestResults.Insert(0, firstTest);
                
            break;
        }
        
        //take only 3
        return bestResults.Take(Consts.QualifyingTestCount).ToList();
    }
}
