using System;
using System.Security.Cryptography;
using System.Text;

// The signature of purchase validation requests; it needs the game's and the system's secret keys, and without them
// there is no signature: validation refuses.
public static class ValnorexSecurity
{
	private static string m_GameSecretKey = null;
	private static string m_SystemSecretKey = null;

	public static bool IsGameSecretKeySet()
	{
		return !string.IsNullOrEmpty(m_GameSecretKey);
	}

	public static bool IsSystemSecretKeySet()
	{
		return !string.IsNullOrEmpty(m_SystemSecretKey);
	}

	public static string CreateValidation(string i_Values)
	{
		if (!IsGameSecretKeySet() || !IsSystemSecretKeySet())
		{
			throw new InvalidOperationException("No secret key set: purchases cannot be validated");
		}
		using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(m_GameSecretKey + m_SystemSecretKey)))
		{
			return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(i_Values))).ToLowerInvariant();
		}
	}
}
