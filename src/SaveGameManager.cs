using System;
using System.IO;

// The local save file: one block per registered manager.
public class SaveGameManager : Singleton<SaveGameManager>
{
	public void Register(string i_Name, Action<BinaryReader> i_Load, Action<BinaryWriter> i_Save, Action i_Reset)
	{
	}

	public int GetCurrentFileVersion()
	{
		return 0;
	}

	public void SaveAllData()
	{
	}
}
