// appSpot, appSpotPreDownload and qualatraInterstitial call KCSave without importing its namespace.
global using QualatraSave;

using System.IO;
using UnityEngine;

namespace QualatraSave {
	/// <summary>
	/// The kit's cache folders under the app's persistent data path.
	/// </summary>
	public static class KCSave {

		/// <summary>Returns the path of the folder of that name, made when missing.</summary>
		public static string createdirectories(string name) {
			string path = Path.Combine(Application.persistentDataPath, name);
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
