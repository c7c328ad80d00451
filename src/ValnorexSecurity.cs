using System;
using System.Security.Cryptography;
using System.Text;

// The signature of purchase validation requests; it needs the game's and the system's secret keys.
public static class ValnorexSecurity
{
	private static string s_GameSecretKey = null;
	private static string s_SystemSecretKey = null;

	public static bool IsGameSecretKeySet()
	{
		return !string.IsNullOrEmpty(s_GameSecretKey);
	}

	public static bool IsSystemSecretKeySet()
	{
		return !string.IsNullOrEmpty(s_SystemSecretKey);
	}

	public static string CreateValidation(string i_Values)
	{
		if (!IsGameSecretKeySet() || !IsSystemSecretKeySet())
		{
			return string.Empty;
		}
		using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(s_GameSecretKey + s_SystemSecretKey)))
		{
			return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(i_Values))).ToLowerInvariant();
		}
	}
}
