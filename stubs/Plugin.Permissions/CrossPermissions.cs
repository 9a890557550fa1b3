// Stand-in for Plugin.Permissions: a desktop program needs no runtime permission, so every
// permission, in either of the two API forms the app uses, is granted.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Only Unknown and Storage are defined in this stub; the plugin's Permission enum also lists
    /// others, such as Camera, Location and Contacts.
    /// </summary>
    public enum Permission
    {
        Unknown,
        Storage
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);

        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();

        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
    }
}

namespace Plugin.Permissions
{
    public abstract class BasePermission
    {
        protected BasePermission(Permission permission)
        {
            Permission = permission;
        }

        public Permission Permission { get; }
    }

    public class StoragePermission : BasePermission
    {
        public StoragePermission() : base(Permission.Storage)
        {
        }
    }

    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();

        private class PermissionsImplementation : IPermissions
        {
            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
            {
                return Task.FromResult(PermissionStatus.Granted);
            }

            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            {
                var results = new Dictionary<Permission, PermissionStatus>();
                foreach (var permission in permissions)
                {
                    results[permission] = PermissionStatus.Granted;
                }
                return Task.FromResult(results);
            }

            public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
            {
                return CheckPermissionStatusAsync(new T().Permission);
            }

            public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
            {
                return Task.FromResult(PermissionStatus.Granted);
            }
        }
    }
}
