using System;
using System.Configuration;

namespace RawBaker.Properties
{
    /// <summary>
    /// User settings kept between runs: the UI language and the daily allowance.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings _defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => _defaultInstance;

        /// <summary>
        /// "en-US" or "zh-Hans"; English until the user picks a language.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("en-US")]
        public string languageCode
        {
            get => (string)this[nameof(languageCode)];
            set => this[nameof(languageCode)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("30")]
        public int limitation
        {
            get => (int)this[nameof(limitation)];
            set => this[nameof(limitation)] = value;
        }

        /// <summary>
        /// Start of the current daily window; DateTime.MinValue until first saved.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0001-01-01T00:00:00")]
        public DateTime use
        {
            get => (DateTime)this[nameof(use)];
            set => this[nameof(use)] = value;
        }

        /// <summary>
        /// Files still allowed in the current daily window.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("30")]
        public int lm
        {
            get => (int)this[nameof(lm)];
            set => this[nameof(lm)] = value;
        }
    }
}
