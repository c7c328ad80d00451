/*
 * Loads one language's key-to-text table from a binary TextAsset under Resources/Languages and
 * answers lookups from it. ReadLanguages builds the list of languages whose sheet 0 asset exists,
 * and GetAllLanguages returns that list, so ReadLanguages must run first because the list is null
 * until then. SwitchLanguage replaces the shared table that Get reads. Get returns an empty string
 * for keys the table lacks.
 */
using System.Collections.Generic;
using UnityEngine;
using DravatroSerialization;
using System.IO;

public class LanguageLocalizer
{
    /// <summary>
    /// Shared by all callers. It holds the entries of the language last loaded by SwitchLanguage
    /// and is empty until a load succeeds.
    /// </summary>
    private static Dictionary<string, string> m_CurrentEntrySheets = new Dictionary<string, string>();
    private static List<string> m_AvailableLanguages;
    public const string LocScriptPath = "Assets/Scripts/Manager";
    
    public static void SwitchLanguage(LanguageCode i_Code)
    {
        // Only sheet 0 is read: a code whose name is X loads "Languages/X_0". If that asset is
        // missing, the current table is kept unchanged.
        TextAsset l_Asset = Resources.Load<TextAsset>("Languages/" + i_Code.ToString() + "_0");
        if (l_Asset != null)
        {
            // Clearing first means that after the read, only entries from this asset remain.
            m_CurrentEntrySheets.Clear();
            MemoryStream l_MemoryStream = new MemoryStream(l_Asset.bytes);

            using (System.IO.BinaryReader reader = new System.IO.BinaryReader(l_MemoryStream))
            {
                DravatroSerializer<Dictionary<string, string>, string, string>.Read(reader, ref m_CurrentEntrySheets);
            }
        }
    }

    public static void ReadLanguages()
    {
        m_AvailableLanguages = new List<string>();
        foreach (string language in System.Enum.GetNames(typeof(LanguageCode)))
        {
            if (HasLanguageFile(language, 0))
            {
                m_AvailableLanguages.Add(language);
            }
        }
        // Frees the TextAssets that the existence checks above loaded and no longer reference.
        Resources.UnloadUnusedAssets();
    }

    public static string Get(string i_Key)
    {
        if (m_CurrentEntrySheets.ContainsKey(i_Key))
        {
            return m_CurrentEntrySheets[i_Key];
        }
        else
        {
            return string.Empty;
        }
    }

    private static bool HasLanguageFile(string i_Lang, int i_Sheet)
    {
        // The sheet number follows an underscore in the resource path. The result is true only
        // when the asset loads as a TextAsset.
        return (Resources.Load("Languages/" + i_Lang + "_" + i_Sheet, typeof(TextAsset)) as TextAsset) != null;
    }

    private static string GetLanguageFileContents(LanguageCode i_Code, int i_Sheet)
    {
        var file = (Resources.Load("Languages/" + i_Code + "_" + i_Sheet, typeof(TextAsset)) as TextAsset);
        return file.text;
    }

    public static string[] GetAllLanguages()
    {
        return m_AvailableLanguages.ToArray();
    }
}
