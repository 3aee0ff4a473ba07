/*
 * Holds an error type together with an optional message, which defaults to null.
 */
namespace Dorrimex.Core
{
  internal class Error
  {
    public ErrorType Type { get; }

    public string Message { get; }

    public Error(ErrorType type, string message = null)
    {
      this.Type = type;
      this.Message = message;
    }
  }
}
