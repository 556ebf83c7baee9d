/*
 * Returns the MD5 digest of a string's UTF-8 bytes as lowercase hex.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class Md5 : MonoBehaviour
{
	public static string Md5Sum(string strToEncrypt)
	{
		UTF8Encoding ue = new UTF8Encoding();
		byte[] _bytes = ue.GetBytes(strToEncrypt);
		
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(_bytes);
		
		string hashString = string.Empty;
		for (int i = 0; i < hashBytes.Length; i++) {
			// Padding keeps each byte at two digits, e.g. 10 becomes "0a", giving 32 characters.
			hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
		
		return hashString.PadLeft(32, '0');
	}
}
