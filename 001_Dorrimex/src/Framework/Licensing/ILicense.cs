/*
 * Current license state: status, edition and license object, plus activation by product key with
 * an IsActivating flag and the last activation message. Events signal reloads and activation
 * changes, and the license can be loaded from disk or deleted from it.
 */
using System;
using System.Threading.Tasks;
using Calnovik.Client.Licensing;

namespace Dorrimex.Framework.Licensing
{
    internal interface ILicense
    {
        event EventHandler LicenseReloaded;

        event EventHandler ActivatingChanged;

        bool IsActivating { get; }

        string LastActivationMessage { get; }

        LicenseStatus Status { get; }

        ProductEdition ProductEdition { get; }

        ProductLicense ProductLicense { get; }

        Task ActivateProductKeyAsync(string productKey);

        void LoadFromDisk();

        void DeleteFromDisk();
    }
}
