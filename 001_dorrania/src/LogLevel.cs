/*
 * Ordered verbosity levels; higher values let more logger output through.
 */
namespace dorrania
{
	public enum LogLevel
	{
		Empty = -1,
		Errors = 0,
		Basic = 1,
		Events = 2,
		Verbose = 3,
	}
}
