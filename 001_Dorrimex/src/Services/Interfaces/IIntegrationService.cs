/*
 * Declares admin-right checks from app arguments and three shell or UAC toggles that each return a
 * bool.
 */
namespace Dorrimex.Services.Interfaces
{
    interface IIntegrationService
    {
        void EnsureAdminRight(string[] appArgs);

        bool TrySetUacWarning(bool enabled);

        bool TrySetContextMenuRunOnDrive(bool enabled);

        bool TrySetContextMenuRunOnFolder(bool enabled);
    }
}
