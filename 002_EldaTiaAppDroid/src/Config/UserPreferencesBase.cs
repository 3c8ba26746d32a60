/*
 * Keeps login data, session times and two setup flags in the app's default Android shared
 * preferences. The subclass supplies the Context through contextApplication. UserPreferenceManager
 * looks up the preferences on every read and creates one editor on first write, then reuses it.
 * Each setter writes its key and commits synchronously before returning, so a value read right
 * after a set already sees the new data. String values read as null when unset, doubles as 0.0 and
 * flags as false.
 */
using System;
using Android.Content;
using EldaTia.App.Core.Interfaces;
using AndroidX.Preference;

namespace EldaTia.App.Droid.Src.Config
{
    public abstract class UserPreferencesBase : UserPreferenceManager, IUserPreferencesBase
    {
        readonly string keyAccessToken = "AccessToken";
        readonly string keyUsername = "Username";
        readonly string keyPassword = "Password";
        readonly string keyExpiresIn = "ExpiresIn";
        readonly string keyLastLoginTime = "LastLoginTime";
        readonly string keyAppGoInBackgroundTime = "AppGoInBackgroundTime";
        readonly string KeyIsNotFirstInstallation = "IsNotFirstInstallation";
        readonly string KeyDbMigrationOk = "DbMigrationOk";

        public string AccessToken
        {
            get => Prefs.GetString(keyAccessToken, null);
            set
            {
                Editor.PutString(keyAccessToken, value);
                Editor.Commit();
            }
        }

        public string Username
        {
            get => Prefs.GetString(keyUsername, null);
            set
            {
                Editor.PutString(keyUsername, value);
                Editor.Commit();
            }
        }
        public string Password
        {
            get => Prefs.GetString(keyPassword, null);
            set
            {
                Editor.PutString(keyPassword, value);
                Editor.Commit();
            }
        }
        public double ExpiresIn
        {
            // Shared preferences have no double type, so the value is stored as its 64-bit IEEE
            // 754 pattern in a long slot and restored exactly. For example, 1.5 is written as
            // 0x3FF8000000000000. The default of DoubleToInt64Bits(0) decodes back to 0.0.
            get => BitConverter.Int64BitsToDouble(Prefs.GetLong(keyExpiresIn, BitConverter.DoubleToInt64Bits(0)));
            set
            {
                Editor.PutLong(keyExpiresIn, BitConverter.DoubleToInt64Bits(value));
                Editor.Commit();
            }
        }

        public double LastLoginTime
        {
            get => BitConverter.Int64BitsToDouble(Prefs.GetLong(keyLastLoginTime, BitConverter.DoubleToInt64Bits(0)));
            set
            {
                Editor.PutLong(keyLastLoginTime, BitConverter.DoubleToInt64Bits(value));
                Editor.Commit();
            }
        }
        public double AppGoInBackgroundTime
        {
            get => BitConverter.Int64BitsToDouble(Prefs.GetLong(keyAppGoInBackgroundTime, BitConverter.DoubleToInt64Bits(0)));
            set
            {
                Editor.PutLong(keyAppGoInBackgroundTime, BitConverter.DoubleToInt64Bits(value));
                Editor.Commit();
            }
        }

        public bool? IsNotFirstInstallation
        {
            // Never returns null even though the type is nullable, because an unset key reads as
            // false.
            get => Prefs.GetBoolean(KeyIsNotFirstInstallation, false);
            set
            {
                // Casting a null value throws InvalidOperationException, so null can never be
                // written here.
                Editor.PutBoolean(KeyIsNotFirstInstallation, (bool)value);
                Editor.Commit();
            }
        }
        public bool? DbMigrationOk
        {
            get
            {
                return Prefs.GetBoolean(KeyDbMigrationOk, false);
            }
            set
            {
                Editor.PutBoolean(KeyDbMigrationOk, (bool)value);
                Editor.Commit();
            }
        }
    }

    public abstract class UserPreferenceManager
    {
        /// <summary>
        /// Created lazily on the first setter call and shared by all setters afterward.
        /// </summary>
        ISharedPreferencesEditor _editorPref;

        /// <summary>
        /// Resolved from contextApplication on each access, so that Context must be ready before
        /// any property is read or written.
        /// </summary>
        public ISharedPreferences Prefs => PreferenceManager.GetDefaultSharedPreferences(contextApplication);

        public ISharedPreferencesEditor Editor
        {
            get
            {
                if (_editorPref == null)
                {
                    var prefs = Prefs;
                    _editorPref = prefs.Edit();
                }
                return _editorPref;
            }
        }
        protected abstract Context contextApplication { get; }
    }
}
