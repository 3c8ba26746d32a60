/*
 * Checks a MAUI permission and requests it only when it is not already granted, using events to
 * let the UI explain why or send the user to settings.
 */
using System;
using System.Threading.Tasks;
using EldaTia.App.Core.Interfaces;
using Microsoft.Maui.ApplicationModel;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Microsoft.Maui.Devices;

namespace EldaTia.App.Core.Permission;

public class PermissionService : IPermissionService
{
    public event EventHandler<BasePermission>? OnAskingPermission;
    public event EventHandler<BasePermission>? OnDeniedPermission;

    public async Task<PermissionStatus> CheckAndRequestPermission<TPermission>()
        where TPermission : BasePermission, new()
    {
        var status = await Permissions.CheckStatusAsync<TPermission>();

        // If already granted → return
        if (status == PermissionStatus.Granted)
        {
            return status;
        }

        // On iOS, if denied → user must change settings
        if (DeviceInfo.Platform == DevicePlatform.iOS && status == PermissionStatus.Denied)
        {
            // A new TPermission instance tells handlers which permission was denied; no request is
            // made because iOS does not prompt again after a denial.
            OnDeniedPermission?.Invoke(this, new TPermission());
            return status;
        }

        // If rationale needed → tell user
        if (Permissions.ShouldShowRationale<TPermission>())
        {
            // Handlers run synchronously before the request, which follows whether or not the
            // event has subscribers.
            OnAskingPermission?.Invoke(this, new TPermission());
        }

        // Request permission
        status = await Permissions.RequestAsync<TPermission>();
        // The result can still be a non-granted status, so callers must check it.
        return status;
    }
}
