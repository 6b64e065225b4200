// Stand-in for the maker's account centre library (outside code): sign-in, entitlements and device
// registration against the maker's account servers. No server is reached: nobody is signed in, there
// are no entitlements, devices cannot be checked and the sign-in window does not open.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using AccountCenterV3.Services.Interfaces;
using AccountCenterV3.Utils.Config;
using DllWrapper.Register;

namespace AccountCenterV3.Models
{
    public class ExternalAccountInfo
    {
        public string Email { get; set; }
        public string PasswordOrRegCode { get; set; }
        public string LicenseKey { get; set; }
    }
}

namespace AccountCenterV3.Utils.Config
{
    public enum ProductType
    {
        MainProduct,
        SubProduct
    }

    /// <summary>Which limits the account window shows.</summary>
    public class PrivilegeDisplayConfig
    {
        public bool ShowDeviceLimit { get; set; }
        public bool ShowExpiryDate { get; set; }
        public bool ShowPcLimit { get; set; }
        public bool ShowTimesLimit { get; set; }
    }

    public class ProductConfigSection
    {
        public string ProductName { get; set; }
        public string LogoPath { get; set; }
        public ProductType ProductType { get; set; }
        public int BrandId { get; set; }
        public string BrandName { get; set; }
        public PrivilegeDisplayConfig PrivilegeDisplay { get; set; }
    }

    public static class ConfigManager
    {
        /// <summary>Reads the account centre's configuration again; there is none to read here.</summary>
        public static void Reload()
        {
        }
    }
}

namespace AccountCenterV3.Services.Interfaces
{
    /// <summary>The program's log sink for the account centre.</summary>
    public interface ILogger
    {
    }

    /// <summary>Where the account centre asks for a licence the program already holds.</summary>
    public interface IRequestExternalAccountInfo
    {
    }

    public enum EntitlementsPollingState
    {
        Stop,
        Started,
        Paused
    }

    public class LanguageGoodsMapping
    {
        public int Pid { get; set; }
        public string Currency { get; set; }
        public string Description { get; set; }
        public List<int> GoodsIds { get; set; }
    }

    public class MainProductInfoMapping
    {
        public string DefaultLanguage { get; set; }
        public Dictionary<string, LanguageGoodsMapping> GoodsIdLists { get; set; }
    }

    public class SubProductInfoMapping
    {
        public string IconPath { get; set; }
        public string GlobalProductName { get; set; }
        public string DefaultLanguage { get; set; }
        public PrivilegeDisplayConfig PrivilegeDisplay { get; set; }
        public Dictionary<string, LanguageInfoMapping> Languages { get; set; }

        public class LanguageInfoMapping
        {
            public int Pid { get; set; }
            public string Currency { get; set; }
            public string ProductName { get; set; }
            public string ProductDescription { get; set; }
            public List<SubProductGoods> GoodsInfos { get; set; }
        }

        public class SubProductGoods
        {
            public int Id { get; set; }
            public bool IsEnabled { get; set; }
        }
    }

    public class ProductInfoMappingConfiguration
    {
        public MainProductInfoMapping MainProduct { get; set; }
        public Dictionary<string, SubProductInfoMapping> SubProducts { get; set; }
    }

    public class AccountCenterInitializationOptions
    {
        public string ConfigPath { get; set; }
        public ILogger Logger { get; set; }
        public IRequestExternalAccountInfo RequestExternalAccountInfo { get; set; }
        public ProductInfoMappingConfiguration ProductInfoMapping { get; set; }
        public ProductConfigSection ProductConfigSection { get; set; }
    }
}

namespace AccountCenterV3.Services
{
    public enum DeviceRegisterStatus
    {
        Success,
        DeviceExceeded,
        DeviceCheckFailed
    }

    public class AccountUserInfo
    {
        public long Uid { get; set; }
        public long AccountId { get; set; }
        public string Email { get; set; }
        public string ContactEmail { get; set; }
    }

    public class UserPermission
    {
        /// <summary>Unix seconds; 0 never expires.</summary>
        public long ExpireTime { get; set; }
        public int TotalDevices { get; set; }
        public int TotalPcs { get; set; }
    }

    public class UserEntitlementsSnapshot
    {
        public AccountUserInfo UserInfo { get; set; }
        public UserPermission[] Permissions { get; set; }
    }

    public class LoginStateChangedEventArgs : EventArgs
    {
        public RegisterResult ResultCode { get; set; }
        public AccountUserInfo UserInfo { get; set; }
    }

    public class UserEntitlementsChangedEventArgs : EventArgs
    {
        public AccountUserInfo UserInfo { get; set; }
        public UserPermission[] UserPermissions { get; set; }
    }

    public class GaNotifyEventArgs : EventArgs
    {
        public string Category { get; set; }
        public string Action { get; set; }
        public Dictionary<string, string> Labels { get; set; }
    }

    public class ExternalLinkRequestedEventArgs : EventArgs
    {
        public string DccKey { get; set; }
        public string Source { get; set; }
        public string DefaultUrl { get; set; }
        public string TrackingCode { get; set; }
    }

    public class AccountCenterManager
    {
        private EntitlementsPollingState _polling = EntitlementsPollingState.Stop;

        public static AccountCenterManager Instance { get; } = new AccountCenterManager();

        public event EventHandler<LoginStateChangedEventArgs> OnLoginStateChanged;
        public event EventHandler<UserEntitlementsChangedEventArgs> OnUserEntitlementsChanged;
        public event EventHandler<GaNotifyEventArgs> OnGaNotify;
        public event EventHandler<ExternalLinkRequestedEventArgs> OnExternalLinkRequested;

        public void Initialize(AccountCenterInitializationOptions options)
        {
        }

        /// <summary>Nobody is signed in, so there are no entitlements.</summary>
        public UserEntitlementsSnapshot GetUserEntitlements() => null;

        /// <summary>Signing in needs the account servers, so it does not succeed.</summary>
        public Task<bool> TrySilentLoginAsync() => Task.FromResult(false);

        /// <summary>The sign-in window needs the account servers; it does not open.</summary>
        public void ShowLoginWindow()
        {
        }

        /// <summary>The device cannot be checked without the account servers.</summary>
        public Task<DeviceRegisterStatus> RegisterDeviceAsync(int deviceType, string deviceUuid, string deviceName) => Task.FromResult(DeviceRegisterStatus.DeviceCheckFailed);

        public void ShowDeviceLimitExceededDialog(DeviceRegisterStatus status)
        {
        }

        public void SwitchLanguage(CultureInfo culture, int pid)
        {
        }

        public EntitlementsPollingState GetEntitlementsPollingState() => _polling;

        public void StartEntitlementsPolling() => _polling = EntitlementsPollingState.Started;

        public void PauseEntitlementsPolling() => _polling = EntitlementsPollingState.Paused;

        public void ResumeEntitlementsPolling() => _polling = EntitlementsPollingState.Started;

        public void StopEntitlementsPolling() => _polling = EntitlementsPollingState.Stop;
    }
}
