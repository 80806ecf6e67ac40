/*
 * Pins QCTestAnalyzer's pass and qualification rules, using hand-made tests placed at hour offsets
 * from a single start time.
 */
using Meldedex.Common.Domain;
using Meldedex.Common.Enums;
using Meldedex.Sdk;

namespace Meldedex.Tests;

public class QCTestAnalyzerTests
{
    private readonly QCTestAnalyzer _analyzer = new();
    private static readonly DateTime Start = new(2026, 1, 1, 8, 0, 0);

    private static QCUserTest Positive(int score, double hoursAfterStart, TestResult result = TestResult.Pass)
        => new() { TestType = QualityControlTestType.Positive, Score = score, TestDateTime = Start.AddHours(hoursAfterStart), Result = result };

    /// <summary>
    /// Negative tests pass from -4 to 4, with both ends included.
    /// </summary>
    [Theory]
    [InlineData(-5, TestResult.Fail)]
    [InlineData(-4, TestResult.Pass)]
    [InlineData(4, TestResult.Pass)]
    [InlineData(5, TestResult.Fail)]
    public void NegativeTest_PassesFromMinus4To4(int score, TestResult expected)
    {
        var test = new QCUserTest { TestType = QualityControlTestType.Negative, Score = score };
        Assert.Equal(expected, _analyzer.GetQCTestResult(test, null));
    }

    /// <summary>
    /// Without a target, a positive test passes from 5 to 40. With target 20, 29 passes and 30
    /// fails, so the gap must stay under 10.
    /// </summary>
    [Theory]
    [InlineData(4, null, TestResult.Fail)]
    [InlineData(5, null, TestResult.Pass)]
    [InlineData(40, null, TestResult.Pass)]
    [InlineData(41, null, TestResult.Fail)]
    [InlineData(29, 20, TestResult.Pass)]
    [InlineData(30, 20, TestResult.Fail)]
    public void PositiveTest_PassesFrom5To40AndUnder10FromTarget(int score, int? target, TestResult expected)
    {
        Assert.Equal(expected, _analyzer.GetQCTestResult(Positive(score, 0), target));
    }

    [Fact]
    public void UserStatus_FollowsTheQualifyingTests()
    {
        Assert.Equal(QualityControlUserStatus.Disqualified, _analyzer.GetQCUserStatus(new[] { Positive(50, 0, TestResult.Fail) }));
        // Two passing positives 5 apart give conditional qualification; two that are 15 apart
        // disqualify the user.
        Assert.Equal(QualityControlUserStatus.ConditionallyQualified, _analyzer.GetQCUserStatus(new[] { Positive(20, 0), Positive(25, 20) }));
        Assert.Equal(QualityControlUserStatus.Disqualified, _analyzer.GetQCUserStatus(new[] { Positive(20, 0), Positive(35, 20) }));
        // A third passing test 191 hours after the first qualifies the user; at 192 hours it
        // disqualifies them.
        Assert.Equal(QualityControlUserStatus.Qualified, _analyzer.GetQCUserStatus(new[] { Positive(20, 0), Positive(25, 20), Positive(18, 191) }));
        Assert.Equal(QualityControlUserStatus.Disqualified, _analyzer.GetQCUserStatus(new[] { Positive(20, 0), Positive(25, 20), Positive(18, 192) }));
    }

    [Fact]
    public void TargetScore_IsTheMiddleOfTheThree()
    {
        // Scores 25, 18 and 20 give 20, the middle value. A lone failed test gives no target. A
        // failed test is ignored, which leaves 25.
        Assert.Equal(20, _analyzer.GetTargetTestScore(new[] { Positive(25, 0), Positive(18, 20), Positive(20, 40) }));
        Assert.Null(_analyzer.GetTargetTestScore(new[] { Positive(25, 0, TestResult.Fail) }));
        Assert.Equal(25, _analyzer.GetTargetTestScore(new[] { Positive(25, 0), Positive(40, 10, TestResult.Fail) }));
    }
}
