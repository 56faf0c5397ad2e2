/*
 * Contract for asynchronously handling an exception passed in by callers.
 */
namespace LordaVel.Services
{
	public interface IGlobalExceptionHandler
	{
		Task HandleExceptionAsync(Exception exception);
	}
}
