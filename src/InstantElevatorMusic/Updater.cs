/*
 * Downloads a plain-text update file over HTTP, keyed by the running assembly's version, and
 * parses its VERSION, URL, DATE and CHANGES lines into cached fields. One lazily created instance
 * holds this state, and each property runs the check on first read until a check succeeds. A
 * missing or malformed line, or an empty reply, raises an exception, so property readers must
 * expect network and parse failures.
 */
using System;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;

namespace InstantElevatorMusic {
	class Updater {
		
		/// <summary>
		/// The {0} placeholder receives the executing assembly's version string from GetUpdateURI.
		/// </summary>
		private const string UPDATEFILE = "http://updates.example/update.txt?version={0}";
		private Version _LatestVersion;
		private DateTime _LatestReleaseDate;
		private Boolean _UpdateAvailable;
		private String _Changes;
		private String _URL;
		private Boolean _HasLoaded;
		
		// <Singleton>
		
		protected Updater() {
		}
		
		private static Updater _Instance;
		
		public static Updater Instance {
		    get {
					if (_Instance == null)
							_Instance = new Updater();
					return _Instance;
		    }
		}
		
		// </Singleton>
		
		// <Properties>
		
		public Version LatestVersion {
			get {
				if (!_HasLoaded)
					CheckForUpdates();
				return this._LatestVersion;
			}
		}
		
		public DateTime LatestReleaseDate {
			get {
				if (!_HasLoaded)
					CheckForUpdates();
				return this._LatestReleaseDate;
			}
		}
		
		public Boolean UpdateAvailable {
			get {
				if (!_HasLoaded)
					CheckForUpdates();
				return this._UpdateAvailable;
			}
		}
		
		public String Changes {
			get {
				if (!_HasLoaded)
					CheckForUpdates();
				return this._Changes;
			}
		}
		
		public String URL {
			get {
				if (!_HasLoaded)
					CheckForUpdates();
				return this._URL;
			}
		}
		
		// </Properties>
		
		public Boolean CheckForUpdates() {
			Version currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
			String data;
			using (WebClient client = new WebClient()) {
				client.Headers.Add("User-agent", String.Format("InstantElevatorMusic/{0}",
				      currentVersion));
				data = client.DownloadString(GetUpdateURI());
			}
			if (data.Length > 0) {
				// With Multiline, $ matches only before \n, so a leftover \r at a line end would
				// make every anchored pattern below fail.
				data = data.Replace("\r\n", "\n"); 
				try {
					Regex reVERSION = new Regex("^VERSION ([.\\d]+)$", RegexOptions.Multiline);
					Match mVERSION = reVERSION.Match(data);
					if (mVERSION.Success)
						_LatestVersion = new Version(mVERSION.Groups[1].Value);
					else
						throw new Exception("Updates file is broken");
					Regex reURL = new Regex("^URL (.*)$", RegexOptions.Multiline);
					Match mURL = reURL.Match(data);
					// The address is opened on the user's word, so only a web address is taken.
					Uri url;
					if (mURL.Success && Uri.TryCreate(mURL.Groups[1].Value, UriKind.Absolute, out url)
					    && (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps))
						_URL = url.AbsoluteUri;
					else
						throw new Exception("Updates file is broken");
					// Groups come as day, month, year and are passed to DateTime in reverse order;
					// an out-of-range value such as month 13 throws and is caught below.
					Regex reDATE = new Regex("^DATE (\\d{1,2})/(\\d{1,2})/(\\d{4})$", RegexOptions.Multiline);
					Match mDATE = reDATE.Match(data);
					if (mDATE.Success)
						_LatestReleaseDate = new DateTime(Int16.Parse(mDATE.Groups[3].Value), Int16.Parse(mDATE.Groups[2].Value), Int16.Parse(mDATE.Groups[1].Value));
					else
						throw new Exception("Updates file is broken");
					Regex reCHANGES = new Regex("^CHANGES (.*)$", RegexOptions.Multiline);
					Match mCHANGES = reCHANGES.Match(data);
					if (mCHANGES.Success)
						_Changes = mCHANGES.Groups[1].Value;
					else
						throw new Exception("Updates file is broken");
					// Version compares component by component, so 1.10 counts as newer than 1.9.
					_UpdateAvailable = currentVersion < _LatestVersion;
					_HasLoaded = true;
					return _UpdateAvailable;
				} catch (Exception ex) {
					// Clearing the flag makes the next property read retry, while fields already
					// set before the failure keep their values.
					_HasLoaded = false;
					_UpdateAvailable = false;
					throw new Exception("Updates file is broken.", ex);
				}
			} else {
				// An empty reply leaves _HasLoaded as it was, so a previously loaded result stays
				// cached.
				_UpdateAvailable = false;
				throw new Exception("Updates are unavailable at this time.");
			}
		}
		
		private static String GetUpdateURI() {
			return String.Format(UPDATEFILE, Assembly.GetExecutingAssembly().GetName().Version.ToString());
		}
	}
}
