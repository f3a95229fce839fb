using System.Configuration;

namespace IxroVio.Properties
{
    /// <summary>
    /// The program's settings: the back-end server's addresses (this machine's server stand-in by
    /// default) and the login that the start signs in with
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:18080")]
        public string URI
        {
            get { return (string)this["URI"]; }
            set { this["URI"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:18080/")]
        public string SURI
        {
            get { return (string)this["SURI"]; }
            set { this["SURI"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("admin")]
        public string Login
        {
            get { return (string)this["Login"]; }
            set { this["Login"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("admin")]
        public string Password
        {
            get { return (string)this["Password"]; }
            set { this["Password"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool UseDB
        {
            get { return (bool)this["UseDB"]; }
            set { this["UseDB"] = value; }
        }

        // the warehouse place the last new part was stored in (AddWHMaterialItem offers it for the next one)
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string StoredPlace
        {
            get { return (string)this["StoredPlace"]; }
            set { this["StoredPlace"] = value; }
        }
    }
}
