/*
 * Pairs a native pointer, keyword, with an integer position, idx.
 */
using System;

namespace DBaccessor {
public struct key2idx
{
	public IntPtr keyword;
	public int idx;
}
}
