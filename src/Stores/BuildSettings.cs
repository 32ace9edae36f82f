using UnityEngine;

namespace Stores
{
	// The build's version, as shown in the settings and sent with the sign-in.
	public class BuildSettings : MonoBehaviour {
		public static BuildSettings instance;
		public string version;

		void Awake() {
			instance = this;
		}
	}
}
