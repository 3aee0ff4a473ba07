/*
 * Creates the IFsLayer that handles a given path.
 */
namespace Dorrimex.Core.FileSystem
{
    internal interface IFsLayerFactory
    {
        IFsLayer InitializeLayer(string path);
    }
}
