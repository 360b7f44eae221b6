/*
 * Serializes values to and from one shared in-memory byte stream, and each IO overload either
 * writes or reads depending on the mode chosen by Open. Callers run the same sequence of IO calls
 * in both modes, so the order of the calls is the data layout: a header from IOFileHeader, then
 * data through the typed overloads, then optionally a trailing CRC from IOChecksum. Multi-byte
 * values use BitConverter's machine byte order and are reversed when Open was given bSwapEndian.
 * Collections are stored as an int count followed by their elements, and on read the count is
 * checked against the bytes left before anything is allocated.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class IOStream
{
	public enum IOMethod
	{
		Read,
		Write,
		Invalid
	};
	
	/// <summary>
	/// Selects the direction for every IO call. While it is Invalid, each IO overload does nothing,
	/// and IOFileHeader and IOChecksum return false.
	/// </summary>
	public static IOMethod m_eIOMethod = IOMethod.Invalid;
	/// <summary>
	/// The single stream shared by all methods, so only one read or write session can be open at a
	/// time; each Open in Read or Write mode replaces it.
	/// </summary>
	static System.IO.MemoryStream cStream;
	/// <summary>
	/// Written as the second header word. On read that word goes into a local, and only the ID and
	/// the version decide the result.
	/// </summary>
	static uint nPlatform = 0xAABBCCDD;
	/// <summary>
	/// Holds the version from the last header written or read, and GetCurrentVersion returns it.
	/// </summary>
	static int nCurrentVersion;
	static bool m_bSwapEndian;
	
	/// <summary>
	/// Writes or reads the ID, platform word and version as three 4-byte values. On read it
	/// succeeds only when the ID matches and the stored version is not newer than nVersion: with
	/// nVersion 3, stored versions 1 to 3 pass and 4 fails. Even on failure the 12 bytes have been
	/// consumed and nCurrentVersion holds the stored version.
	/// </summary>
	public static bool IOFileHeader( uint nID, int nVersion )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			IO( ref nID );
			IO( ref nPlatform );
			IO( ref nVersion );
			nCurrentVersion = nVersion;
			
			return true; // Always return true after writing header.
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			uint nFileID = 0;
			uint nFilePlatform = 0;
			
			IO( ref nFileID );
			IO( ref nFilePlatform );
			IO( ref nCurrentVersion );
			
			if( nFileID == nID )
			{
				if( nCurrentVersion <= nVersion )
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public static int GetCurrentVersion()
	{
		return nCurrentVersion;
	}
	
	/// <summary>
	/// Positions are byte offsets from the start of the stream, cast to and from int.
	/// </summary>
	public static int  GetPosition()
	{
		return (int) cStream.Position;
	}
	
	public static void SetPosition( int nPosition )
	{
		cStream.Position = nPosition;
	}

	/// <summary>
	/// In Write mode nBufferSize is only the initial capacity, and the stream grows as needed. In
	/// Read mode the stream wraps aData and nBufferSize is ignored. With Invalid, the previous
	/// stream is kept. Writer and reader must agree on bSwapEndian, or multi-byte values come back
	/// byte-reversed.
	/// </summary>
	public static void Open( IOMethod eIOMethod, int nBufferSize, byte[] aData = null, bool bSwapEndian = false )
	{
		m_eIOMethod = eIOMethod;
		m_bSwapEndian = bSwapEndian;
		if( m_eIOMethod == IOMethod.Write )
		{
			cStream = new System.IO.MemoryStream( nBufferSize );
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			cStream = new System.IO.MemoryStream( aData );
		}
	}
	
	public static void Close()
	{
		cStream.Close();
	}
	
	// Used only by checksum. Don't call after writing using IO function.
	public static byte[] GetIOStreamBuffer( out int nBufferLength )
	{
		// GetBuffer returns the whole internal array, which is usually longer than the data, so
		// only the first nBufferLength bytes are meaningful. A stream opened in Read mode over a
		// caller's array does not expose its buffer, and GetBuffer throws
		// UnauthorizedAccessException there.
		byte[] aBuffer = cStream.GetBuffer();
		nBufferLength = (int) cStream.Length;
		return aBuffer;
	}

	/// <summary>
	/// Copies exactly Length bytes out of the larger internal array, for example 40 bytes out of a
	/// 256-byte capacity.
	/// </summary>
	public static byte[] GetIOStreamBuffer()
	{	
		int nBufferLength = (int) cStream.Length;
		byte[] aBuffer = cStream.GetBuffer();

		byte[] aData = new byte[nBufferLength];
		for(int i = 0; i < nBufferLength; ++i )
		{
			aData[i] = aBuffer[i];
		}

		return aData;
	}
	
	public static bool IOChecksum()
	{
		uint nChecksum = 0;
		
		if( m_eIOMethod == IOMethod.Write )
		{
			// The CRC covers every byte written so far and is appended as 4 more bytes, so data
			// written after this call is not covered by it.
			nChecksum = Crc32.CountCrc( cStream.GetBuffer(), 0, (int) cStream.Length);
			byte[] aData = BitConverter.GetBytes( nChecksum );
			if( m_bSwapEndian == true )
			{
				Array.Reverse( aData );
			}
			cStream.Write( aData, 0, aData.Length );
			return true;
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			// This must run with the position at the final 4 bytes. It reads the stored value
			// there, copies the whole stream from offset 0, restores the position, and computes
			// the CRC over everything but the last 4 bytes. For a 100-byte stream, the checksum
			// comes from bytes 96 to 99 and covers bytes 0 to 95.
			byte[] aChecksum = new byte[4];
			cStream.Read( aChecksum, 0, 4 );
			if( m_bSwapEndian == true )
			{
				Array.Reverse( aChecksum );
			}
			nChecksum = System.BitConverter.ToUInt32( aChecksum, 0 );
			
			int nRestDataSize = (int) cStream.Length;
			byte[] aRestOfData = new byte[nRestDataSize];
			long nCurrentPosition = cStream.Position;
			cStream.Seek( 0, System.IO.SeekOrigin.Begin );
			cStream.Read( aRestOfData, 0, nRestDataSize);
			cStream.Seek( nCurrentPosition, System.IO.SeekOrigin.Begin );
			
			uint nCalculatedChecksum = Crc32.CountCrc( aRestOfData, 0, nRestDataSize-4 );
			if(nChecksum == nCalculatedChecksum )
			{
				return true;
			}
		}
	
		return false;
	}

	/// <summary>
	/// A class ID is a plain 4-byte uint with no marker, so the reader must call IOClassRead at the
	/// same point where the writer called IOClassWrite.
	/// </summary>
	public static void IOClassWrite( uint nClassID )
	{
		uint nID = nClassID;
		IO( ref nID );
	}

	public static uint IOClassRead()
	{
		uint nID = 0;
		IO( ref nID );

		return nID;
	}

	/// <summary>
	/// A char takes 2 bytes, one UTF-16 code unit, and is swapped like the other multi-byte values.
	/// </summary>
	public static void IO( ref char c )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			byte[] aByte = BitConverter.GetBytes( c );
			if( m_bSwapEndian == true )
			{
				Array.Reverse( aByte );
			}
			cStream.Write( aByte, 0, aByte.Length );
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			byte[] aByte = new byte[2];
			cStream.Read( aByte, 0, 2 );
			if( m_bSwapEndian == true )
			{
				Array.Reverse( aByte );
			}
			c = BitConverter.ToChar( aByte, 0 );
		}
	}

	/// <summary>
	/// A string is one length byte followed by 2 bytes per char, so "abc" takes 7 bytes. Lengths
	/// above 255 do not fit that byte, and the writer calls Debug.Break, which pauses the editor.
	/// </summary>
	public static void IO( ref string str )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			char[] aChars = str.ToCharArray();
			if( aChars.Length > 255 ) // Too much trouble to read unicode string from C++. Have to read it one character at a time. 
			{
				Debug.Break();
			}
			
			cStream.WriteByte( (byte) aChars.Length );
			for( int i = 0; i < aChars.Length; ++i )
			{
				char c = aChars[i];
				IO( ref c );
			}
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			int nLength = cStream.ReadByte( );
			// The read side pulls all 2*n bytes in one call and then decodes each pair in place.
			byte[] aBytes = new byte [nLength*2];
			cStream.Read( aBytes, 0, nLength*2 );
			char[] aChars = new char[nLength];
			for( int i = 0; i < nLength; ++i )
			{
				// The characters are decoded from the buffer with the same endian swap that
				// IO(ref char) applies.
				if( m_bSwapEndian == true )
				{
					Array.Reverse( aBytes, i*2, 2 );
				}
				aChars[i] = BitConverter.ToChar(aBytes, (i*2));
			}

			str = new string(aChars);
		}
	}

	/// <summary>
	/// A null array is written as count 0, so on read it comes back as an empty array rather than
	/// null; the other array and list overloads behave the same way.
	/// </summary>
	public static void IO( ref string[] aString )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			int nNumOfElements = 0;
			if( aString != null )
			{
				nNumOfElements = aString.Length;
			}
			IO( ref nNumOfElements );
			for( int i = 0; i < nNumOfElements; ++i )
			{
				string str = aString[i];
				IO( ref str );
			}
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			// The minimum element size of 1 is the length byte that every string needs, even an
			// empty one.
			int nNumOfElements = ReadElementCount( 1 );
			aString = new string[nNumOfElements];
			for( int i = 0; i < nNumOfElements; ++i )
			{
				string unknown = string.Empty;
				IO( ref unknown );
				aString[i] = unknown;
			}
		}
	}
	
	/// <summary>
	/// Ints take 4 bytes; the count prefix of every collection goes through this overload.
	/// </summary>
	public static void IO( ref int n )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			byte[] aByte = BitConverter.GetBytes( n );
			if( m_bSwapEndian == true )
			{
				Array.Reverse( aByte );
			}
			cStream.Write( aByte, 0, aByte.Length );
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			byte[] aByte = new byte[4];
			cStream.Read( aByte, 0, 4 );
			if( m_bSwapEndian == true )
			{
				Array.Reverse( aByte );
			}
			n = BitConverter.ToInt32( aByte, 0 );
		}
	}
	
	public static void IO( ref int[] aInt )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			int nNumOfElements = 0;
			if( aInt != null )
			{
				nNumOfElements = aInt.Length;
			}
			IO( ref nNumOfElements );
			for( int i = 0; i < nNumOfElements; ++i )
			{
				int nSerial = aInt[i];
				IO( ref nSerial );
			}
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			int nNumOfElements = ReadElementCount( 4 );
			aInt = new int[nNumOfElements];
			for( int i = 0; i < nNumOfElements; ++i )
			{
				int nSerial = 0;
				IO( ref nSerial );
				aInt[i] = nSerial;
			}
		}
	}
	
	public static void IO( ref List<int> lstInt )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			int nNumOfElements = 0;
			if( lstInt != null )
			{
				nNumOfElements = lstInt.Count;
			}
			IO( ref nNumOfElements );
			for( int i = 0; i < nNumOfElements; ++i )
			{
				int nSerial = lstInt[i];
				IO( ref nSerial );
			}
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			int nNumOfElements = ReadElementCount( 4 );
			lstInt = new List<int>(nNumOfElements);
			for( int i = 0; i < nNumOfElements; ++i )
			{
				int nSerial = 0;
				IO( ref nSerial );
				lstInt.Add(nSerial);
			}
		}
	}
	
	/// <summary>
	/// A bool is a single byte, so no endian swap applies; on read any nonzero byte gives true.
	/// </summary>
	public static void IO( ref bool b )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			byte[] aByte = BitConverter.GetBytes( b );
			cStream.Write( aByte, 0, 1 );
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			byte[] aByte = new byte[1];
			cStream.Read( aByte, 0, 1 );
			b = BitConverter.ToBoolean( aByte, 0 );
		}
	}
	
	public static void IO( ref bool[] aBool )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			int nNumOfElements = 0;
			if( aBool != null )
			{
				nNumOfElements = aBool.Length;
			}
			IO( ref nNumOfElements );
			for( int i = 0; i < nNumOfElements; ++i )
			{
				bool b = aBool[i];
				IO( ref b );
			}
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			int nNumOfElements = ReadElementCount( 1 );
			aBool = new bool[nNumOfElements];
			for( int i = 0; i < nNumOfElements; ++i )
			{
				bool b = false;
				IO( ref b );
				aBool[i] = b;
			}
		}
	}
	
	public static void IO( ref List<bool> lstBool )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			int nNumOfElements = 0;
			if( lstBool != null )
			{
				nNumOfElements = lstBool.Count;
			}
			IO( ref nNumOfElements );
			for( int i = 0; i < nNumOfElements; ++i )
			{
				bool b = lstBool[i];
				IO( ref b );
			}
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			int nNumOfElements = ReadElementCount( 1 );
			lstBool = new List<bool>(nNumOfElements);
			for( int i = 0; i < nNumOfElements; ++i )
			{
				bool b = false;
				IO( ref b );
				lstBool.Add(b);
			}
		}
	}
	
	public static void IO( ref float f )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			byte[] aByte = BitConverter.GetBytes( f );
			if( m_bSwapEndian == true )
			{
				Array.Reverse( aByte );
			}
			cStream.Write( aByte, 0, aByte.Length );
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			byte[] aByte = new byte[4];
			cStream.Read( aByte, 0, 4 );
			if( m_bSwapEndian == true )
			{
				Array.Reverse( aByte );
			}
			f = BitConverter.ToSingle( aByte, 0 );
		}
	}
	
	public static void IO( ref float[] aFloat )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			int nNumOfElements = 0;
			if( aFloat != null )
			{
				nNumOfElements = aFloat.Length;
			}
			IO( ref nNumOfElements );
			for( int i = 0; i < nNumOfElements; ++i )
			{
				float f = aFloat[i];
				IO( ref f );
			}
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			int nNumOfElements = ReadElementCount( 4 );
			aFloat = new float[nNumOfElements];
			for( int i = 0; i < nNumOfElements; ++i )
			{
				float f = 0;
				IO( ref f );
				aFloat[i] = f;
			}
		}
	}
	
	public static void IO( ref List<float> lstFloat )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			int nNumOfElements = 0;
			if( lstFloat != null )
			{
				nNumOfElements = lstFloat.Count;
			}
			IO( ref nNumOfElements );
			for( int i = 0; i < nNumOfElements; ++i )
			{
				float f = lstFloat[i];
				IO( ref f );
			}
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			int nNumOfElements = ReadElementCount( 4 );
			lstFloat = new List<float>(nNumOfElements);
			for( int i = 0; i < nNumOfElements; ++i )
			{
				float f = 0;
				IO( ref f );
				lstFloat.Add(f);
			}
		}
	}
	
	/// <summary>
	/// Stored as three floats in x, y, z order, 12 bytes, which is why the Vector3 collections pass
	/// 12 to ReadElementCount.
	/// </summary>
	public static void IO( ref Vector3 vec )
	{
		IO( ref vec.x );
		IO( ref vec.y );
		IO( ref vec.z );
	}
	
	/// <summary>
	/// A leading bool flags a missing value, and when it is set nothing else follows. On read in
	/// that case vec is not assigned and keeps what it held before the call.
	/// </summary>
	public static void IO( ref Vector3? vec )
	{
		bool bNull = false;
	
		if( m_eIOMethod == IOMethod.Write )
		{
			bNull = !vec.HasValue;
			IO( ref bNull );
			
			if( !bNull )
			{
				Vector3 v = (Vector3)vec;
				IO( ref v.x );
				IO( ref v.y );
				IO( ref v.z );
			}
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			IO( ref bNull );
			if( !bNull )
			{
				Vector3 v = Vector3.zero;
				IO( ref v.x );
				IO( ref v.y );
				IO( ref v.z );
				
				vec = v;
			}
		}
	}
	
	public static void IO( ref Vector3[] aVector3 )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			int nNumOfElements = 0;
			if( aVector3 != null )
			{
				nNumOfElements = aVector3.Length;
			}
			IO( ref nNumOfElements );
			for( int i = 0; i < nNumOfElements; ++i )
			{
				Vector3 vec = aVector3[i];
				IO( ref vec );
			}
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			int nNumOfElements = ReadElementCount( 12 );
			aVector3 = new Vector3[nNumOfElements];
			for( int i = 0; i < nNumOfElements; ++i )
			{
				Vector3 vec = Vector3.zero;
				IO( ref vec );
				aVector3[i] = vec;
			}
		}
	}

	public static void IO( ref List<Vector3> lstVector3 )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			int nNumOfElements = 0;
			if( lstVector3 != null )
			{
				nNumOfElements = lstVector3.Count;
			}
			IO( ref nNumOfElements );
			for( int i = 0; i < nNumOfElements; ++i )
			{
				Vector3 vec = lstVector3[i];
				IO( ref vec );
			}
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			int nNumOfElements = ReadElementCount( 12 );
			lstVector3 = new List<Vector3>(nNumOfElements);
			for( int i = 0; i < nNumOfElements; ++i )
			{
				Vector3 vec = Vector3.zero;
				IO( ref vec );
				lstVector3.Add(vec);
			}
		}
	}
	
	/// <summary>
	/// Stored in w, x, y, z order as four floats, 16 bytes; every Quaternion overload here uses
	/// that same order.
	/// </summary>
	public static void IO( ref Quaternion quat )
	{
		IO( ref quat.w );
		IO( ref quat.x );
		IO( ref quat.y );
		IO( ref quat.z );
	}
	
	public static void IO( ref Quaternion? quat )
	{
		bool bNull = false;
		
		if( m_eIOMethod == IOMethod.Write )
		{
			bNull = !quat.HasValue;
			IO( ref bNull );	
			if( !bNull )
			{
				Quaternion v = (Quaternion)quat;
				IO( ref v.w );
				IO( ref v.x );
				IO( ref v.y );
				IO( ref v.z );
			}
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			IO( ref bNull );
			if( !bNull )
			{
				Quaternion v = Quaternion.identity;
				IO( ref v.w );
				IO( ref v.x );
				IO( ref v.y );
				IO( ref v.z );
				
				quat = v;
			}
		}
	}
	
	public static void IO( ref Quaternion[] aQuaternion )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			int nNumOfElements = 0;
			if( aQuaternion != null )
			{
				nNumOfElements = aQuaternion.Length;
			}
			IO( ref nNumOfElements );
			for( int i = 0; i < nNumOfElements; ++i )
			{
				Quaternion quat = aQuaternion[i];
				IO( ref quat );
			}
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			int nNumOfElements = ReadElementCount( 16 );
			aQuaternion = new Quaternion[nNumOfElements];
			for( int i = 0; i < nNumOfElements; ++i )
			{
				Quaternion quat = Quaternion.identity;
				IO( ref quat );
				aQuaternion[i] = quat;
			}
		}
	}
	
	public static void IO( ref List<Quaternion> lstQuaternion )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			int nNumOfElements = 0;
			if( lstQuaternion != null )
			{
				nNumOfElements = lstQuaternion.Count;
			}
			IO( ref nNumOfElements );
			for( int i = 0; i < nNumOfElements; ++i )
			{
				Quaternion quat = lstQuaternion[i];
				IO( ref quat );
			}
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			int nNumOfElements = ReadElementCount( 16 );
			lstQuaternion = new List<Quaternion>(nNumOfElements);
			for( int i = 0; i < nNumOfElements; ++i )
			{
				Quaternion quat = Quaternion.identity;
				IO( ref quat );
				lstQuaternion.Add(quat);
			}
		}
	}

	/// <summary>
	/// Unlike the Vector3 and Quaternion nullables, the read side sets e to null when the flag is
	/// set. A present value is stored as its int cast.
	/// </summary>
	public static void IO( ref Character.States? e )
	{
		bool bNull = false;

		if( m_eIOMethod == IOMethod.Write )
		{
			bNull = !e.HasValue;
			IO( ref bNull );
			if( !bNull )
			{
				int n = (int) e.Value;
				IO( ref n );
			}
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			IO( ref bNull );
			if( bNull )
			{
				e = null;
			}
			else
			{
				int n = 0;
				IO( ref n );
				e = (Character.States) n;
			}
		}
	}

	// This function is only for enum type.
	public static void IOEnum<T>( ref T e )
	{
		// Enums are stored as 4-byte ints through Convert.ToInt32. On read the boxed int is
		// unboxed to T, which works for enums whose underlying type is int and throws
		// InvalidCastException for other underlying types.
		if( m_eIOMethod == IOMethod.Write )
		{
			int n = Convert.ToInt32( e );
			IO( ref n );
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			int n = 0;
			IO( ref n );
			e = (T) (object) n;
		}
	}

	// This function is only for enum type.
	public static void IOEnum<T>( ref T[] array )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			int nNumOfElements = 0;
			if( array != null )
			{
				nNumOfElements = array.Length;
			}
			IO( ref nNumOfElements );
			for( int i = 0; i < nNumOfElements; ++i )
			{
				int n = Convert.ToInt32( array[i] );
				IO( ref n );
			}
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			int nNumOfElements = ReadElementCount( 4 );
			array = new T[nNumOfElements];
			for( int i = 0; i < nNumOfElements; ++i )
			{
				int n = 0;
				IO( ref n );
				array[i] = (T) (object) n;
			}
		}
	}

	/// <summary>
	/// Stored as four floats in r, g, b, a order, 16 bytes.
	/// </summary>
	public static void IO( ref Color col )
	{
		IO( ref col.r );
		IO( ref col.g );
		IO( ref col.b );
		IO( ref col.a );
	}
	
	public static void IO( ref uint un )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			byte[] aByte = BitConverter.GetBytes( un );
			if( m_bSwapEndian == true )
			{
				Array.Reverse( aByte );
			}
			cStream.Write( aByte, 0, aByte.Length );
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			byte[] aByte = new byte[4];
			cStream.Read( aByte, 0, 4 );
			if( m_bSwapEndian == true )
			{
				Array.Reverse( aByte );
			}
			un = BitConverter.ToUInt32( aByte, 0 );
		}
	}

	/// <summary>
	/// A ulong takes 8 bytes, swapped as a whole when bSwapEndian is set.
	/// </summary>
	public static void IO( ref ulong l)
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			byte[] aByte = BitConverter.GetBytes( l );
			if( m_bSwapEndian == true )
			{
				Array.Reverse( aByte );
			}
			cStream.Write( aByte, 0, aByte.Length );
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			byte[] aByte = new byte[8];
			cStream.Read( aByte, 0, 8 );
			if( m_bSwapEndian == true )
			{
				Array.Reverse( aByte );
			}
			l = BitConverter.ToUInt64( aByte, 0 );
		}
	}

	public static void IO( ref List<ulong> lstLong )
	{
		if( m_eIOMethod == IOMethod.Write )
		{
			int nNumOfElements = 0;
			if( lstLong != null )
			{
				nNumOfElements = lstLong.Count;
			}
			IO( ref nNumOfElements );
			for( int i = 0; i < nNumOfElements; ++i )
			{
				ulong l = lstLong[i];
				IO( ref l );
			}
		}
		else if( m_eIOMethod == IOMethod.Read )
		{
			int nNumOfElements = ReadElementCount( 8 );
			lstLong = new List<ulong>(nNumOfElements);
			for( int i = 0; i < nNumOfElements; ++i )
			{
				ulong l = 0;
				IO( ref l );
				lstLong.Add(l);
			}
		}
	}

	/// <summary>
	/// Reads the count and rejects it before any allocation when it is negative or when count times
	/// the smallest encoded element size exceeds the bytes left. The product is computed in long so
	/// that a huge count cannot wrap. With 30 bytes left, 8 ints need 32 bytes and throw
	/// EndOfStreamException, while 7 need 28 and pass.
	/// </summary>
	private static int ReadElementCount( int nMinElementSize )
	{
		int nNumOfElements = 0;
		IO( ref nNumOfElements );
		long nRemaining = cStream.Length - cStream.Position;
		if( nNumOfElements < 0 || (long) nNumOfElements * nMinElementSize > nRemaining )
		{
			throw new System.IO.EndOfStreamException( "Element count exceeds remaining data." );
		}
		return nNumOfElements;
	}

	/// <summary>
	/// Appends raw bytes with no length prefix and no endian swap, so reading them back requires
	/// the length to be known by other means.
	/// </summary>
	public static void Write( ref byte[] data, int offset , int count )
	{
		cStream.Write( data, offset, count );
	}
}
