/*
 * Result codes: 0 is success, 100s are item errors, 1000s are failures.
 */
namespace Aurora.Common
{
	public enum AuroraResult
	{
		Success = 0,
		False = 1,
		ItemNotFound = 100,
		ItemOutOfRange = 101,
		ItemIsEmpty = 102,
		Failed = 1000,
		InvalidParameters = 1001,
		Failure_FunctionalityNotImplemented = 1002,
	}
}
