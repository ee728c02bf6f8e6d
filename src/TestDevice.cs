/*
 * Marks the running device as a test device when its Wi-Fi MAC address, read from Android's
 * WifiManager, equals an entry in testMacAdresses. Awake publishes the instance statically and
 * runs the check, so other code should read isTestDevice only after this Awake.
 */
using UnityEngine;

public class TestDevice : MonoBehaviour
{
	public static TestDevice testDevice;

	public string[] testMacAdresses;
	public bool isTestDevice;

	AndroidJavaObject mWiFiManager;

	void Awake()
	{
		testDevice = this;
		CheckDevice();
	}

	// iPhone/Android、テストデバイスか調べる
	void CheckDevice()
	{
		// In the editor the check is skipped, leaving isTestDevice at its serialized value.
		if (Application.isEditor) {
			return;
		}
		string macAddr = GetMacAddress();
		for (int i = 0;i < testMacAdresses.Length;i++ ) {
			if (macAddr == testMacAdresses[i]) {
				isTestDevice = true;
				Debug.Log("This is test device.");
				Debug.Log(macAddr);
				break;
			}
		}
	}


	// MACアドレス取得
	string GetMacAddress()
	{
		string macAddr = string.Empty;

		if (mWiFiManager == null) {
			using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject ca = player.GetStatic<AndroidJavaObject>("currentActivity")) {
				mWiFiManager = ca.Call<AndroidJavaObject>("getSystemService", "wifi");
			}
		}

		using (AndroidJavaObject info = mWiFiManager.Call<AndroidJavaObject>("getConnectionInfo")) {
			macAddr = info.Call<string>("getMacAddress");
		}

		return macAddr;
	}
}
