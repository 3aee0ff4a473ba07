/*
 * A named file-system driver that says whether it can serve a drive letter.
 */
namespace Dorrimex.Core.FileSystem.Foundation
{
    internal interface IFsDriver
    {
        string Name { get; }

        bool IsAvailable(string driveLetter);
    }
}
