/*
 * Name, full path and existence of a path element; IDataElement extends it.
 */
namespace Dorrimex.Core
{
    internal interface IPathElement
    {
        string Name { get; }

        string FullName { get; }

        bool Exists { get; }
    }
}
