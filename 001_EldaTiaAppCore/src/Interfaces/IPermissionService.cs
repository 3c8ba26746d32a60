/*
 * Checks a MAUI permission and requests it when needed. Events fire when the user is asked and
 * when the permission is denied.
 */
using Microsoft.Maui.ApplicationModel;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace EldaTia.App.Core.Interfaces
{
    public interface IPermissionService
    {
        event EventHandler<BasePermission> OnAskingPermission;
        event EventHandler<BasePermission> OnDeniedPermission;

        /// <summary>
        /// The new() constraint lets the implementation create the permission object from its type
        /// alone.
        /// </summary>
        Task<PermissionStatus> CheckAndRequestPermission<TPermission>() where TPermission : BasePermission, new();
    }
}
