namespace Core.DAL.Repo
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Core.DAL.EFTModel;
    using Core.DAL.Entities;
    using Core.Utilities;

    /// <summary>
    /// Key/value settings (table Settings).
    /// </summary>
    public class SettingsRepository : RepositoryBase
    {
        /// <summary>The value of the setting, null when there is no such row.</summary>
        public string GetSettingsValue(string key)
        {
            Begin();
            var setting = DB.Settings.FirstOrDefault(a => a.Key == key);
            return setting == null ? null : setting.Value;
        }

        public List<Setting> GetAllSettings()
        {
            Begin();
            return DB.Settings.ToList();
        }

        /// <summary>The value of the setting in a list from GetAllSettings, null when it is missing.</summary>
        public string GetSettingsValue(List<Setting> allSettings, string key)
        {
            Begin();
            var setting = allSettings == null ? null : allSettings.FirstOrDefault(a => a.Key == key);
            return setting == null ? null : setting.Value;
        }

        /// <summary>False when the setting is missing or not a whole number.</summary>
        public bool GetSettingsValueInt(string key, out int value)
        {
            return int.TryParse(GetSettingsValue(key), out value);
        }

        /// <summary>Stores the value, adding the row when there is none.</summary>
        public bool SetSettingsValue(string key, string value)
        {
            Begin();
            try
            {
                var setting = DB.Settings.FirstOrDefault(a => a.Key == key);
                if (setting == null)
                {
                    setting = new Setting { Key = key };
                    DB.Settings.Add(setting);
                }
                setting.Value = value;
                DB.SaveChanges();
                Done(key + " saved.");
                return true;
            }
            catch (Exception ex)
            {
                Fail(ex);
                return false;
            }
        }

        public bool SetSettingsValueInt(string key, int value)
        {
            return SetSettingsValue(key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// CN and expiry of the signing certificate (settings CertificateCn, CertificateExpiry; the
        /// expiry is the text typed on CertManager, dd/MM/yyyy). Null when the CN is not set.
        /// </summary>
        public CertSettings GetCertSettingsValue()
        {
            Begin();
            var cn = GetSettingsValue(DALSettings.CertificateCn);
            if (cn == null)
            {
                Fail("Certificate settings not found.");
                return null;
            }
            var expiry = GetSettingsValue(DALSettings.CertificateExpiry) ?? "";
            DateTime expiryDate;
            if (!DateTime.TryParseExact(expiry.Trim(), new[] { "dd/MM/yyyy", "d/M/yyyy", "yyyy-MM-dd" },
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out expiryDate))
            {
                expiryDate = DateTime.MinValue;
            }
            return new CertSettings { Cn = cn, Expiry = expiry, ExpiryDate = expiryDate };
        }

        /// <summary>
        /// The local folders of the message files under the site root (root/Files/Outward,
        /// OutReturn, Complete), created when missing. They are below the site so the files can be
        /// linked.
        /// </summary>
        public bool GetLocalPaths(string root, ref string pathOutward, ref string pathOutReturn, ref string pathComplete)
        {
            Begin();
            try
            {
                var files = Path.Combine(root, "Files");
                pathOutward = Path.Combine(files, "Outward");
                pathOutReturn = Path.Combine(files, "OutReturn");
                pathComplete = Path.Combine(files, "Complete");
                Directory.CreateDirectory(Path.Combine(pathOutward, DALSettings.PATH_out_temp));
                Directory.CreateDirectory(pathOutReturn);
                Directory.CreateDirectory(pathComplete);
                Done("");
                return true;
            }
            catch (Exception ex)
            {
                Fail(ex);
                return false;
            }
        }
    }
}
