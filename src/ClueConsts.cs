/// <summary>
/// Holds one constant: the number of clues to keep on the device, set to 10.
/// </summary>
internal static class ClueConsts
{
	public const int NumberOfCluesWeWantToKeepOnTheDevice = 10;
}
