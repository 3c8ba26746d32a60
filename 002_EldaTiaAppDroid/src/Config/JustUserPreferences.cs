/*
 * Stores user and session values in Android shared preferences, using Prefs for reads and Editor
 * for writes. Each persisted property maps to one key string held in the public fields below,
 * reads that key back with a type-specific default, and writes and commits on every set. Doubles
 * are stored as their 64-bit pattern in a long entry, and the one bool? property uses the presence
 * of its key to mean null. Three auto-properties live only on the instance and are never saved.
 * Setter failures never reach the caller: they are caught and reported through Analytics.Track at
 * Fatal level.
 */
using EldaTia.App;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Utilities;
using Android.Content;
using AnalyticsTrack.SDK.Enums;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Views;
using System;
namespace EldaTia.App.Droid.Src.Config
{
    internal class JustUserPreferences : UserPreferencesBase,
        IJustUserPreferences
    {
        /// <summary>
        /// Each field holds the stored key for one property. The fields are public and writable, so
        /// changing one on an instance points its property at a different stored entry, and
        /// anything saved under the old string is no longer read.
        /// </summary>
        public string keyAsClientId = "AsClientId";
        public string keyCodAzienda = "CodAzienda";
        public string keyPasswordInScadenza = "PasswordInScadenza";
        public string keyCodIncaricata = "CodIncaricata";
        public string keyCreatedBy = "CreatedBy";
        public string keyDateLastSync = "DateLastSync";
        public string keyDateLastSyncTimer = "DateLastSyncShowTimer";
        public string keyDateLastSyncShowWarning = "DateLastSyncShowWarning";
        public string keyDateLastV2Sync = "DateLastV2Sync";
        public string keyDateLastV2SyncTimer = "DateLastV2SyncShowTimer";
        /// <summary>
        /// DeviceTokenID reads and writes under this key, whose text does not match the property
        /// name.
        /// </summary>
        public string keyDeviceIDServer = "DeviceIDServer";
        public string keyExpires = "Expires";
        public string keyHTTPPath = "HTTPPath";
        public string keyIssued = "Issued";
        public string keyLivello = "Livello";
        public string keyRoles = "Roles";
        public string keyListPartecipanti = "ListPartecipanti";
        public string keyTokenType = "TokenType";
        public string keyUserCredential = "UserCredential";
        public string keyUserPhotoImage = "UserPhotoImage";
        public string keyName = "Name";
        public string keyPasswordExpiredMessageTimer = "PasswordExpiredMessageTimer";
        public string keySizeText = "SizeText";
        public string keyAppVersion = "AppVersion";
        public string keyPlatform = "Platform";
        public string keyPlatformVersion = "PlatformVersion";
        public string keyIsAppSupported = "IsAppSupported";
        public string keyDateRefreshToken = "DateRefreshToken";
        public string keyCodIncaricataReset = "CodIncaricataReset";
        public string keyDataNascitaIncaricataReset = "DataNascitaReset";
        public string keyResetCodeActiveExist = "ResetCodeActiveExist";
        /// <summary>
        /// Reads and writes use this exact string, including its numeric suffix. Any other string
        /// would start again from the default false.
        /// </summary>
        public string KeyIsEventSyncedPostFirstMigration = "IsEventSyncedPostFirstMigration3";
        public string KeyPortalServer = "PortalServer";
        public string KeyProxyServer = "ProxyServer";

        #region JustUserPreferencesBase Propery
        /// <summary>
        /// The context comes from the MvvmCross application instance rather than from an activity.
        /// As an expression-bodied property, it is looked up again on every access.
        /// </summary>
        protected override Context contextApplication => MvxAndroidApplication.Instance.ApplicationContext;

        /// <summary>
        /// An unset string key reads back as null, not as an empty string; the same holds for every
        /// string property here.
        /// </summary>
        public string PortalServer
        {
            get { return Prefs.GetString(KeyPortalServer, null); }
            set
            {
                try
                {
                    // The value is saved only when Commit runs, and each assignment commits by
                    // itself, so setting several properties writes several times.
                    Editor.PutString(KeyPortalServer, value);
                    // Only a thrown exception reaches the catch below; a false return from Commit
                    // goes unreported.
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    // Editor?. lets this message be built even when the failure came from a null
                    // Editor. The exception is swallowed, so to the caller the assignment looks as
                    // if it succeeded.
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "KeyPortalServer", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public string ProxyServer
        {
            get { return Prefs.GetString(KeyProxyServer, null); }
            set
            {
                try
                {
                    Editor.PutString(KeyProxyServer, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "KeyProxyServer", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public string AsClientId
        {
            get { return Prefs.GetString(keyAsClientId, null); }
            set
            {
                try
                {
                    Editor.PutString(keyAsClientId, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    // The second argument tags the report with the class and property, for example
                    // "JustUserPreferences Property AsClientId", which is how these otherwise
                    // identical reports are told apart.
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "AsClientId", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public string CodAzienda
        {
            get { return Prefs.GetString(keyCodAzienda, null); }
            set
            {
                try
                {
                    Editor.PutString(keyCodAzienda, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "CodAzienda", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public string CodIncaricata
        {
            get { return Prefs.GetString(keyCodIncaricata, null); }
            set
            {
                try
                {
                    Editor.PutString(keyCodIncaricata, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "CodIncaricata", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public string CreatedBy
        {
            get { return Prefs.GetString(keyCreatedBy, null); }
            set
            {
                try
                {
                    Editor.PutString(keyCreatedBy, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "CreatedBy", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        /// <summary>
        /// The value is stored under keyDeviceIDServer, while the report is tagged with the
        /// property name DeviceTokenID.
        /// </summary>
        public string DeviceTokenID
        {
            get { return Prefs.GetString(keyDeviceIDServer, null); }
            set
            {
                try
                {
                    Editor.PutString(keyDeviceIDServer, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "DeviceTokenID", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        /// <summary>
        /// Expires and Issued are kept as raw strings; nothing here parses or checks their format.
        /// </summary>
        public string Expires
        {
            get { return Prefs.GetString(keyExpires, null); }
            set
            {
                try
                {
                    Editor.PutString(keyExpires, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "Expires", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public string HTTPPath
        {
            get { return Prefs.GetString(keyHTTPPath, null); }
            set
            {
                try
                {
                    Editor.PutString(keyHTTPPath, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "HTTPPath", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public string Issued
        {
            get { return Prefs.GetString(keyIssued, null); }
            set
            {
                try
                {
                    Editor.PutString(keyIssued, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "Issued", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public string Livello
        {
            get { return Prefs.GetString(keyLivello, null); }
            set
            {
                try
                {
                    Editor.PutString(keyLivello, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "Livello", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public string Name
        {
            get { return Prefs.GetString(keyName, null); }
            set
            {
                try
                {
                    Editor.PutString(keyName, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "Name", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        /// <summary>
        /// Roles is a single stored string; no splitting or joining of several roles happens here.
        /// </summary>
        public string Roles
        {
            get { return Prefs.GetString(keyRoles, null); }
            set
            {
                try
                {
                    Editor.PutString(keyRoles, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "Roles", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public string TokenType
        {
            get { return Prefs.GetString(keyTokenType, null); }
            set
            {
                try
                {
                    Editor.PutString(keyTokenType, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "TokenType", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public string UserCredential
        {
            get { return Prefs.GetString(keyUserCredential, null); }
            set
            {
                try
                {
                    Editor.PutString(keyUserCredential, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    // Unlike the other setters, this report leaves the assigned value out and
                    // sends only the editor text and the exception message.
                    Analytics.Track(("Editor is: " + Editor?.ToString()) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "UserCredential", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public string UserPhotoImage
        {
            get { return Prefs.GetString(keyUserPhotoImage, null); }
            set
            {
                try
                {
                    Editor.PutString(keyUserPhotoImage, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "UserPhotoImage", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        /// <summary>
        /// Bool keys read false when unset, so an unset flag and a stored false cannot be told
        /// apart.
        /// </summary>
        public bool PasswordInScadenza
        {
            get { return Prefs.GetBoolean(keyPasswordInScadenza, false); }
            set
            {
                try
                {
                    Editor.PutBoolean(keyPasswordInScadenza, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    // bool.ToString() puts "True" or "False" into the report.
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value.ToString()) + "\n e.Message: " + ex.Message, (GetType().Name + "Property ") + "PasswordInScadenza", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        /// <summary>
        /// Shared preferences have no double entry, so the value is saved as its IEEE 754 bit
        /// pattern in a long and converted back exactly on read. For example, 1.0 is stored as
        /// 4607182418800017408, and 0.0 has the pattern 0, so an unset key reads 0.0.
        /// </summary>
        public double PasswordExpiredMessageTimer
        {
            get { return BitConverter.Int64BitsToDouble(Prefs.GetLong(keyPasswordExpiredMessageTimer, BitConverter.DoubleToInt64Bits(0.0))); }
            set
            {
                try
                {
                    // DoubleToInt64Bits keeps every double bit for bit, including infinities and
                    // NaN, so a read returns exactly what was written.
                    Editor.PutLong(keyPasswordExpiredMessageTimer, BitConverter.DoubleToInt64Bits(value));
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value.ToString()) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "PasswordExpiredMessageTimer", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        /// <summary>
        /// 1.0f is returned while no size has been saved under keySizeText.
        /// </summary>
        public float ConstantSizeText
        {
            get { return Prefs.GetFloat(keySizeText, 1.0f); }
            set
            {
                try
                {
                    Editor.PutFloat(keySizeText, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value.ToString()) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "ConstantSizeText", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        /// <summary>
        /// The value is stored under keyAppVersion, whose text differs from the property name.
        /// </summary>
        public string CurrentAppVersion
        {
            get { return Prefs.GetString(keyAppVersion, null); }
            set
            {
                try
                {
                    Editor.PutString(keyAppVersion, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "CurrentAppVersion", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public double DateLastSync
        {
            // A stored 0.0 and a never-written key both read 0.0, so callers cannot tell them
            // apart. The same applies to every double property here.
            get { return BitConverter.Int64BitsToDouble(Prefs.GetLong(keyDateLastSync, BitConverter.DoubleToInt64Bits(0.0))); }
            set
            {
                try
                {
                    Editor.PutLong(keyDateLastSync, BitConverter.DoubleToInt64Bits(value));
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value.ToString()) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "DateLastSync", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public double DateLastSyncTimer
        {
            get { return BitConverter.Int64BitsToDouble(Prefs.GetLong(keyDateLastSyncTimer, BitConverter.DoubleToInt64Bits(0.0))); ; }
            set
            {
                try
                {
                    Editor.PutLong(keyDateLastSyncTimer, BitConverter.DoubleToInt64Bits(value));
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value.ToString()) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "DateLastSync", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public double DateLastSyncShowWarning
        {
            get { return BitConverter.Int64BitsToDouble(Prefs.GetLong(keyDateLastSyncShowWarning, BitConverter.DoubleToInt64Bits(0.0))); }
            set
            {
                try
                {
                    Editor.PutLong(keyDateLastSyncShowWarning, BitConverter.DoubleToInt64Bits(value));
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value.ToString()) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "DateLastSyncShowWarning", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        /// <summary>
        /// The V2 pair uses its own keys, so these values are independent of DateLastSync and
        /// DateLastSyncTimer.
        /// </summary>
        public double DateLastV2Sync
        {
            get { return BitConverter.Int64BitsToDouble(Prefs.GetLong(keyDateLastV2Sync, BitConverter.DoubleToInt64Bits(0.0))); }
            set
            {
                try
                {
                    Editor.PutLong(keyDateLastV2Sync, BitConverter.DoubleToInt64Bits(value));
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value.ToString()) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "DateLastV2Sync", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public double DateLastV2SyncTimer
        {
            get { return BitConverter.Int64BitsToDouble(Prefs.GetLong(keyDateLastV2SyncTimer, BitConverter.DoubleToInt64Bits(0.0))); }
            set
            {
                try
                {
                    Editor.PutLong(keyDateLastV2SyncTimer, BitConverter.DoubleToInt64Bits(value));
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value.ToString()) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "DateLastV2SyncTimer", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        /// <summary>
        /// Platform and PlatformVersion are plain strings that read null when unset.
        /// </summary>
        public string Platform
        {
            get { return Prefs.GetString(keyPlatform, null); }
            set
            {
                try
                {
                    Editor.PutString(keyPlatform, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "Platform", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public string PlatformVersion
        {
            get { return Prefs.GetString(keyPlatformVersion, null); }
            set
            {
                try
                {
                    Editor.PutString(keyPlatformVersion, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "PlatformVersion", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        /// <summary>
        /// These three auto-properties are not written to preferences. They hold values only for
        /// the lifetime of this instance and start as null, null and 0.
        /// </summary>
        public string DeviceUniversalIdentifier { get; set; }

        public string UserRole { get; set; }

        public int Version { get; set; }

        /// <summary>
        /// The value is stored under keyCodIncaricataReset, whose text "CodIncaricataReset" does
        /// not match the property name.
        /// </summary>
        public string CodIncaricataResetoRegistazione
        {
            get { return Prefs.GetString(keyCodIncaricataReset, null); }
            set
            {
                try
                {
                    Editor.PutString(keyCodIncaricataReset, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "CodIncaricataResetoRegistazione", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public string DataNascitaIncaricataReset
        {
            get { return Prefs.GetString(keyDataNascitaIncaricataReset, null); }
            set
            {
                try
                {
                    Editor.PutString(keyDataNascitaIncaricataReset, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "DataNascitaIncaricataReset", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        /// <summary>
        /// Reads false until something has been stored.
        /// </summary>
        public bool ResetCodeActiveExist
        {
            get { return Prefs.GetBoolean(keyResetCodeActiveExist, false); }
            set
            {
                try
                {
                    Editor.PutBoolean(keyResetCodeActiveExist, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value.ToString()) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "ResetCodeActiveExist", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        /// <summary>
        /// Reads false until something has been stored under KeyIsEventSyncedPostFirstMigration.
        /// </summary>
        public bool IsEventSyncedPostFirstMigration
        {
            get { return Prefs.GetBoolean(KeyIsEventSyncedPostFirstMigration, false); }
            set
            {
                try
                {
                    Editor.PutBoolean(KeyIsEventSyncedPostFirstMigration, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value.ToString()) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "IsEventSyncedPostFirstMigration", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }

        public T Get<T>()
        {
            return default(T);
        }

        public void Set<T>(T parameter)
        {
        }

        public bool? IsAppSupported
        {
            // An unset key reads as null: the supported version has not been asked yet.
            get { return Prefs.Contains(keyIsAppSupported) ? Prefs.GetBoolean(keyIsAppSupported, false) : (bool?)null; }
            // Assigning null stores false, so after any assignment the property never reads null
            // again; only a missing key reads as null.
            set
            {
                try
                {
                    Editor.PutBoolean(keyIsAppSupported, value ?? false);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    // ToString() on a null bool? gives an empty string rather than throwing, so
                    // the report still builds.
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value.ToString()) + "\n e.Message: " + ex.Message, (GetType().Name + " Property ") + "IsAppSupported", ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }



        /// <summary>
        /// Stored as a string, unlike the sync dates, which use the long-bit double encoding.
        /// </summary>
        public string DateRefreshToken
        {
            get { return Prefs.GetString(keyDateRefreshToken, null); }
            set
            {
                try
                {
                    Editor.PutString(keyDateRefreshToken, value);
                    Editor.Commit();
                }
                catch (Exception ex)
                {
                    // nameof(keyDateRefreshToken) yields "keyDateRefreshToken", so this report is
                    // tagged with the field name instead of the property name used by the other
                    // setters.
                    Analytics.Track((("Editor is: " + Editor?.ToString()) + "\n value is: " + value) + "\n e.Message: " + ex.Message, GetType().Name + " Property " + nameof(keyDateRefreshToken), ex.StackTrace, AnalyticsLevels.Fatal);
                }
            }
        }
        public void Reinitialize(IJustUserPreferences userPrefsJust)
        {
        }

        #endregion
    }
}
