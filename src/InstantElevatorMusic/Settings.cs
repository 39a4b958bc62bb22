/*
 * Typed user-scoped settings built on ApplicationSettingsBase. Each property reads and writes its
 * key through the indexer and casts the result, and the DefaultSettingValue attributes supply the
 * first values. Default is one shared instance wrapped by Synchronized. The overridden indexer and
 * Save lock that instance, so reads, writes and saves from different threads run one at a time.
 * Changes persist only when Save is called.
 */
using System.Configuration;
using System.Collections.Specialized;
using System;
namespace InstantElevatorMusic
{

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {

        /// <summary>
        /// Created once, when the type is first used, and shared by every caller of Default.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// MainLoop and the UI thread read, change and save settings at once. Mono's
        /// ApplicationSettingsBase does not lock as Synchronized promises, so the lock is taken
        /// here.
        /// </summary>
        public override object this[string propertyName]
        {
            // The getter locks the same object as the setter and Save, so a read never overlaps a
            // write or a save.
            get
            {
                lock (this)
                    return base[propertyName];
            }
            set
            {
                lock (this)
                    base[propertyName] = value;
            }
        }

        /// <summary>
        /// A save waits for any read or write in progress, and no read or write starts until the
        /// save finishes.
        /// </summary>
        public override void Save()
        {
            lock (this)
                base.Save();
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MusicFile
        {
            get
            {
                return ((string)(this["MusicFile"]));
            }
            set
            {
                this["MusicFile"] = value;
            }
        }

        /// <summary>
        /// The indexer returns object, and the getter unboxes it as int. The default text "500" is
        /// converted to that type on first read.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("500")]
        public int UpdateInterval
        {
            get
            {
                return ((int)(this["UpdateInterval"]));
            }
            set
            {
                this["UpdateInterval"] = value;
            }
        }

        /// <summary>
        /// Stored and returned as a plain int with default 2047. The getter only casts it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2047")]
        public int EnabledTriggers
        {
            get
            {
                return ((int)(this["EnabledTriggers"]));
            }
            set
            {
                this["EnabledTriggers"] = value;
            }
        }

        /// <summary>
        /// The player reads this on Reset and uses it as its fade-out length in milliseconds, so
        /// the default fade lasts 450 ms.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("450")]
        public int Fadeout
        {
            get
            {
                return ((int)(this["Fadeout"]));
            }
            set
            {
                this["Fadeout"] = value;
            }
        }

        /// <summary>
        /// A TimeSpan whose default text "00:00:00" gives zero.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00:00:00")]
        public global::System.TimeSpan WaitingTotal
        {
            get
            {
                return ((global::System.TimeSpan)(this["WaitingTotal"]));
            }
            set
            {
                this["WaitingTotal"] = value;
            }
        }

        /// <summary>
        /// Starts as true. Main sets it to false and saves after the first start, and Upgrade can
        /// also carry over false from an earlier version.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool FirstRun
        {
            get
            {
                return ((bool)(this["FirstRun"]));
            }
            set
            {
                this["FirstRun"] = value;
            }
        }

        /// <summary>
        /// An int with default 3, cast on read like the other numeric settings.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int CheckBoundaries
        {
            get
            {
                return ((int)(this["CheckBoundaries"]));
            }
            set
            {
                this["CheckBoundaries"] = value;
            }
        }
        /// <summary>
        /// When true, Main starts the update check thread at startup.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoUpdate {
            get {
                return ((bool)(this["AutoUpdate"]));
            }
            set {
                this["AutoUpdate"] = value;
            }
        }

        /// <summary>
        /// The default of 100 is the top of the range that the player's SetVolume accepts.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int Volume {
            get {
                return ((int)(this["Volume"]));
            }
            set {
                this["Volume"] = value;
            }
        }

        /// <summary>
        /// A bool with default false, cast on read.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SilentWhenMusicPlaying {
            get {
                return ((bool)(this["SilentWhenMusicPlaying"]));
            }
            set {
                this["SilentWhenMusicPlaying"] = value;
            }
        }

        /// <summary>
        /// The default is an XML-serialized StringCollection with one marker entry, which the
        /// player's LoadPlaylist replaces with the default music path.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"<?xml version=""1.0"" encoding=""utf-16""?>
<ArrayOfString xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <string>iem://default-music</string>
</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection MusicPlaylist {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["MusicPlaylist"]));
            }
            set {
                this["MusicPlaylist"] = value;
            }
        }

        /// <summary>
        /// This is the only property here without a DefaultSettingValue attribute, so it starts
        /// without a configured default.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public StringCollection IgnoreList
        {
            get {
                return (StringCollection)this["IgnoreList"];
            }
            set {
                this["IgnoreList"] = value;
            }
        }

        /// <summary>
        /// A bool with default true, unboxed from the indexer's object.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool PipeEnabled {
            get {
                return ((bool)(this["PipeEnabled"]));
            }
            set {
                this["PipeEnabled"] = value;
            }
        }

        /// <summary>
        /// Stored as a float with default 2. The getter unboxes it as float, so the stored value
        /// must be of that type.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public float ConfigVersion {
            get {
                return ((float)(this["ConfigVersion"]));
            }
            set {
                this["ConfigVersion"] = value;
            }
        }

        /// <summary>
        /// A bool with default true, read and written through the locked indexer like every other
        /// property.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SoundEffects {
            get {
                return ((bool)(this["SoundEffects"]));
            }
            set {
                this["SoundEffects"] = value;
            }
        }
    }
}
