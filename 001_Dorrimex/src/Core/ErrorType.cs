/*
 * Fatal and ordinary errors; Fatal is the zero value, so default(ErrorType) is Fatal.
 */
namespace Dorrimex.Core
{
    internal enum ErrorType
    {
        Fatal,
        Default,
    }
}
