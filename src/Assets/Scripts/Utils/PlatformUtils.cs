/*
 * Maps the running Unity platform to a short platform name and reports device capability flags,
 * which are both fixed at false here; StaticModelUtils uses the name to look up platform records.
 */
using UnityEngine;

public class PlatformUtils {
	public static bool IsHDDevice() {
		return false;
	}
	
	public static bool IsHighEndDevice() {
		return false;
	}

	public static RuntimePlatform GetRuntimePlatform() {
		return Application.platform;
	}

	public static string GetPlatformString() {
		switch(PlatformUtils.GetRuntimePlatform()) {
			case RuntimePlatform.IPhonePlayer:
				return "IOS";
			case RuntimePlatform.Android:
				return "Android";
			case RuntimePlatform.OSXWebPlayer:
			case RuntimePlatform.WindowsWebPlayer:
				return "Web";
			case RuntimePlatform.WebGLPlayer:
				return "WebGL";
			// Any platform not listed above falls through to "Editor", so desktop players report
			// it too.
			default:
				return "Editor";
		}
	}
}
