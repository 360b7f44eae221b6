// Stands in for the outside CRC-32 utility the save code signs and checks its data with: hands on to System.IO.Hashing's CRC-32.
using System;

public static class Crc32
{
	public static uint CountCrc(byte[] aData, int nOffset, int nCount)
	{
		return System.IO.Hashing.Crc32.HashToUInt32(new ReadOnlySpan<byte>(aData, nOffset, nCount));
	}
}
