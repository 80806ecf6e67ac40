/*
 * Test outcome: None, which is the default, Pass or Fail.
 */
namespace Meldedex.Common.Enums
{
    public enum TestResult
    {
        None,
        Pass,
        Fail,
    }
}
