/*
 * Wraps an integer array in a class marked serializable, so it can be serialized.
 */
using System;

[Serializable]
public class ArrayIndexes
{
	public int[] indexes;
}
