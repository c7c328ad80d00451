/*
 * Three location awareness modes backed by int, numbered 0, 1 and 2 in the order declared.
 */
using UnityEngine;

public enum MoPubLocationAwareness : int
{
	TRUNCATED,
	DISABLED,
	NORMAL
};
