/*
 * Stores objects as XML text, encrypted with Rijndael and Base64-encoded, and reads them back the
 * same way. Save and Load keep the text under a PlayerPrefs key, SaveToFile and LoadFromFile in a
 * text file under Resources/system, all using UTF-8. Each load must match its save, because the
 * key must agree.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using System.Security.Cryptography;

public class DataStore  : MonoBehaviour {
	public Vector3[] items = new Vector3[5];

	// Use this for initialization
	void Start () {
	
	}
	

	void OnGUI () {
	}

	public static void Save<T>(string name, T instance){
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

		using(var memoryStream = new MemoryStream()){
			xmlSerializer.Serialize(memoryStream , instance);
			string strEncrypted = Encrypt(Encoding.UTF8.GetString(memoryStream.ToArray()));
			PlayerPrefs.SetString(name, strEncrypted);
		}
	}

	public static void SaveToFile<T>(string name, T instance){
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

		using(MemoryStream memoryStream = new MemoryStream()){
			xmlSerializer.Serialize(memoryStream , instance);
			string strEncrypted = Encrypt(Encoding.UTF8.GetString(memoryStream.ToArray()));
			var formatted = Encoding.UTF8.GetBytes(strEncrypted);
			
			// Saved under Resources/system so LoadFromFile can find it by name, without the
			// extension.
			File.WriteAllBytes(Application.dataPath + "/Resources/system/" + name + ".txt", formatted);
			Debug.Log("Saved in " + Application.dataPath + "/Resources/system/" + name + ".txt");
		}
	}

	public static T Load<T> (string name) {
		
		// A missing key returns default(T), which is null for classes.
		if(!PlayerPrefs.HasKey(name)) return default(T);
		
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
		T instance;
		
		using(MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(Decrypt(PlayerPrefs.GetString(name))))){
			instance =(T) xmlSerializer.Deserialize(stream);
		}
		
		return instance;
	}

	public static T LoadFromFile<T> (string name) {
		
		// If no such asset exists, dump is null and the overload throws on dump.text.
		TextAsset dump= (TextAsset) Resources.Load("system/" + name, typeof(TextAsset));

		return LoadFromFile<T>(dump);
	}

	public static T LoadFromFile<T>(TextAsset dump){
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
		T instance;
		string text = dump.text ;

		using(MemoryStream stream = new MemoryStream(Encoding.UTF8. GetBytes(Decrypt(text)))){
			instance =(T) xmlSerializer.Deserialize(stream);
		}
		
		return instance;
	}

	/// <summary>
	/// Uses PKCS7 padding, so input of any length works; the output is Base64 so it can be kept as
	/// a string.
	/// </summary>
	public static string Encrypt(string toEncrypt){

		byte[] key = Encoding.UTF8.GetBytes("PLACEHOLDER_KEY_32_BYTES_LONG___");

		byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);

		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = key;
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.PKCS7;

		ICryptoTransform cTransform = rDel.CreateEncryptor();
		byte[] resultArray = cTransform.TransformFinalBlock( toEncryptArray, 0, toEncryptArray.Length );

		return Convert.ToBase64String(resultArray, 0, resultArray.Length);

	}

	public static string Decrypt(string toDecrypt){

		byte[] key = Encoding.UTF8.GetBytes("PLACEHOLDER_KEY_32_BYTES_LONG___");

		// Text that isn't Base64 throws FormatException, and a wrong key or corrupted data fails
		// at unpadding.
		byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);
		
		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = key;
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.PKCS7;
		
		ICryptoTransform cTransform = rDel.CreateDecryptor();
		byte[] resultArray = cTransform.TransformFinalBlock( toEncryptArray, 0, toEncryptArray.Length );

	 	return Encoding.UTF8.GetString(resultArray);
	}
}
