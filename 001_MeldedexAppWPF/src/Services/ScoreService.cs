/*
 * Records the scores of a test series and decides whether another attempt is allowed. ResetForTest
 * starts a series with three repeats. OnTestCompleted stores each score and uses up a repeat only
 * for real tests. Two scores agree when they differ by at most 10% of their truncated average, or
 * by at most 3 when that average is 30 or less.
 */
using System;
using System.Collections.Generic;

namespace Meldedex.App.WPF.Services
{
    public static class ScoreService
    {
        public static List<short> Scores { get; set; } = new List<short>();
        public static int NumbersOfRepeatsLeft { get; set; } = 0;
        public static short Score { get; set; }

        public static DateTime LastTestTime { get; set; } = DateTime.MinValue;

        public static void ResetForTest()
        {
            LastTestTime = DateTime.MinValue;
            NumbersOfRepeatsLeft = 3;
            Scores.Clear();
            Score = 0;
        }
        public static void OnTestCompleted(short score)
        {
            LastTestTime = DateTime.Now;
            if(NavigationServiceContext.IsRealTest())NumbersOfRepeatsLeft--;
            Scores.Add(score);
            Score = score;
        }

        // Check if scores are within 10% of each other
        public static bool AreWithin10PercentOr3ppb(int a, int b)
        {
            // Integer division truncates the average. For 40 and 45, avg is 42 and 5/42 ≈ 0.119,
            // so they do not agree. For 20 and 23, avg is 21, so the difference of 3 agrees.
            int avg = (a + b) / 2;
            if (avg > 30) return Math.Abs(a - b) / (double)avg <= 0.1;
            else return Math.Abs(a - b) <= 3;
        }

        public static bool CanRetry()
        {
            if (!NavigationServiceContext.IsRealTest()) return true;

            // Only the first two scores are compared, and if they agree no retry is allowed.
            // Otherwise a repeat must remain and the last test must be under four minutes old.
            if (Scores.Count > 1 && AreWithin10PercentOr3ppb(Scores[0], Scores[1])) return false;
            return NumbersOfRepeatsLeft > 0 && LastTestTime > DateTime.Now.AddMinutes(-4);
        }

        // Find matching scores and return indexes or scores itself
        public static List<int> ValidScores(bool giveIndexes = false)
        {
            List<int> matchingScores = new List<int>();
            List<int> matchingIndexes = new List<int>();

            // Check each pair
            for (int i = 0; i < Scores.Count; i++)
            {
                for (int j = 0; j < Scores.Count; j++)
                {
                    // Skip comparing a score with itself
                    if (i == j) continue;
                    // Validate, that this index was not already added
                    if (AreWithin10PercentOr3ppb(Scores[i], Scores[j]) && !matchingIndexes.Contains(i))
                    {
                        // Each score that agrees with at least one other score is added once, in
                        // recorded order. For example, {20, 40, 22} gives {20, 22}, or indexes {0,
                        // 2}.
                        matchingScores.Add(Scores[i]);
                        matchingIndexes.Add(i);
                    }
                }
            }
            return giveIndexes ? matchingIndexes : matchingScores;
        }
    }
}
