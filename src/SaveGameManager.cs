using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// The local save file: a version, then one length-prefixed block per registered manager, by name.
public class SaveGameManager : Singleton<SaveGameManager>
{
	public const int CURRENT_FILE_VERSION = 4;
	public const string FILE_NAME = "SaveGame.dat";

	private class Entry
	{
		public string m_Name;
		public Action<BinaryWriter> m_Save;
	}

	private List<Entry> m_Entries = new List<Entry>();
	private Dictionary<string, byte[]> m_LoadedBlocks;
	private int m_FileVersion = CURRENT_FILE_VERSION;

	private string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
	}

	// Loads that name's block from the file at once, or resets the data when the file has none.
	public void Register(string i_Name, Action<BinaryReader> i_Load, Action<BinaryWriter> i_Save, Action i_Reset)
	{
		m_Entries.RemoveAll(e => e.m_Name == i_Name);
		m_Entries.Add(new Entry { m_Name = i_Name, m_Save = i_Save });

		byte[] block;
		if (LoadedBlocks.TryGetValue(i_Name, out block))
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(block)))
			{
				i_Load(reader);
			}
		}
		else
		{
			i_Reset();
		}
	}

	// The version of the file being read.
	public int GetCurrentFileVersion()
	{
		return m_FileVersion;
	}

	public void SaveAllData()
	{
		using (BinaryWriter writer = new BinaryWriter(File.Create(FilePath)))
		{
			writer.Write(CURRENT_FILE_VERSION);
			writer.Write(m_Entries.Count);
			foreach (Entry entry in m_Entries)
			{
				MemoryStream block = new MemoryStream();
				using (BinaryWriter blockWriter = new BinaryWriter(block))
				{
					entry.m_Save(blockWriter);
				}
				byte[] bytes = block.ToArray();
				writer.Write(entry.m_Name);
				writer.Write(bytes.Length);
				writer.Write(bytes);
			}
		}
	}

	private Dictionary<string, byte[]> LoadedBlocks
	{
		get
		{
			if (m_LoadedBlocks == null)
			{
				m_LoadedBlocks = new Dictionary<string, byte[]>();
				if (File.Exists(FilePath))
				{
					using (BinaryReader reader = new BinaryReader(File.OpenRead(FilePath)))
					{
						m_FileVersion = reader.ReadInt32();
						for (int count = reader.ReadInt32(); count > 0; count--)
						{
							string name = reader.ReadString();
							m_LoadedBlocks[name] = reader.ReadBytes(reader.ReadInt32());
						}
					}
				}
			}
			return m_LoadedBlocks;
		}
	}

	// The registered data changes in places that do not save it (answered clues, declined games): save when leaving.
	private void OnApplicationPause(bool i_Paused)
	{
		if (i_Paused)
		{
			SaveAllData();
		}
	}

	private void OnApplicationQuit()
	{
		SaveAllData();
	}
}
