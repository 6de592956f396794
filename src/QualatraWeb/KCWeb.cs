using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace QualatraWeb {
	/// <summary>
	/// The kit's HTTP helper. Each request takes its own helper from Instance, posts its form once,
	/// polls status each frame, reads error and the results, then releases it with destroyInstance().
	/// </summary>
	public class KCWeb : MonoBehaviour {

		// True when the request has ended; error is null on success, else the reason.
		public bool status;
		public string error;
		public string textResult;
		public byte[] bytesResult;
		public Texture2D imageResult;
		public string filename;

		/// <summary>A new helper on its own object, kept across scene loads until destroyInstance().</summary>
		public static KCWeb Instance {
			get {
				GameObject go = new GameObject("KCWeb");
				DontDestroyOnLoad(go);
				return go.AddComponent<KCWeb>();
			}
		}

		public void destroyInstance() {
			Destroy(gameObject);
		}

		// Timeouts in seconds: the first until any byte arrives, the second for the whole request.
		// checkOnline ends the request at once with an error when KCNetwork reports no connection.
		public void retrieveText(string url, WWWForm form, float firstByteTimeout, float timeout) {
			Retrieve(url, form, firstByteTimeout, timeout, false, false);
		}

		public void retrieveText(string url, WWWForm form, float firstByteTimeout, float timeout, bool checkOnline) {
			Retrieve(url, form, firstByteTimeout, timeout, checkOnline, false);
		}

		public void retrieveText(string url, WWWForm form, bool checkOnline, float firstByteTimeout, float timeout) {
			Retrieve(url, form, firstByteTimeout, timeout, checkOnline, false);
		}

		public void retrieveBinary(string url, WWWForm form, float firstByteTimeout, float timeout, bool checkOnline) {
			Retrieve(url, form, firstByteTimeout, timeout, checkOnline, false);
		}

		public void retrieveImage(string url, WWWForm form, float firstByteTimeout, float timeout, bool checkOnline) {
			Retrieve(url, form, firstByteTimeout, timeout, checkOnline, true);
		}

		void Retrieve(string url, WWWForm form, float firstByteTimeout, float timeout, bool checkOnline, bool image) {
			status = false;
			error = null;
			textResult = null;
			bytesResult = null;
			imageResult = null;
			filename = null;
			StartCoroutine(Request(url, form, firstByteTimeout, timeout, checkOnline, image));
		}

		IEnumerator Request(string url, WWWForm form, float firstByteTimeout, float timeout, bool checkOnline, bool image) {
			if (checkOnline && !KCNetwork.KCOnline()) {
				error = "No internet connection";
				status = true;
				yield break;
			}
			float start = Time.realtimeSinceStartup;
			WWW www = new WWW(url, form);
			while (!www.isDone) {
				float waited = Time.realtimeSinceStartup - start;
				if (waited > timeout || (waited > firstByteTimeout && www.bytesDownloaded == 0)) {
					www.Dispose();
					error = "Timeout after " + waited.ToString("0.##") + " seconds";
					status = true;
					yield break;
				}
				yield return null;
			}
			if (!string.IsNullOrEmpty(www.error)) {
				error = www.error;
			} else {
				textResult = www.text;
				bytesResult = www.bytes;
				filename = FileName(url, www.responseHeaders);
				if (image) {
					Texture2D texture = new Texture2D(2, 2);
					if (texture.LoadImage(bytesResult)) {
						texture.name = filename;
						imageResult = texture;
					} else {
						error = "The reply is not an image";
					}
				}
			}
			www.Dispose();
			status = true;
		}

		/// <summary>The name in the reply's Content-Disposition, else the last segment of the address.</summary>
		static string FileName(string url, Dictionary<string, string> headers) {
			if (headers != null) {
				foreach (KeyValuePair<string, string> header in headers) {
					if (!string.Equals(header.Key, "Content-Disposition", System.StringComparison.OrdinalIgnoreCase)) {
						continue;
					}
					int at = header.Value.IndexOf("filename=", System.StringComparison.OrdinalIgnoreCase);
					if (at >= 0) {
						string name = header.Value.Substring(at + 9).Split(';')[0].Trim().Trim('"');
						name = Path.GetFileName(name);
						if (name != string.Empty) {
							return name;
						}
					}
				}
			}
			string path = url.Split('?', '#')[0];
			return path.Substring(path.LastIndexOf('/') + 1);
		}
	}
}
