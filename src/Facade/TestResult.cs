/*
 * A result carrying a response message string that can be assigned only within the assembly.
 */
namespace Tekla.DataSharing.Facade
{
    public class TestResult : Result, ITestResult
    {
        public string ResponseMessage { get; internal set; }
    }
}
