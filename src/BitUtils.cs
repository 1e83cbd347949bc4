/*
 * Converts primitive values to and from byte arrays through BitConverter, which uses the machine's
 * own byte order, with a reverse flag that flips that order. GetBytes reverses the whole result
 * array. Each To method with reverse set copies exactly the value's width from startIndex into a
 * new array, reverses that copy and converts it, leaving the caller's array untouched. On a
 * little-endian machine, reverse therefore reads or writes big-endian data.
 */
using System;
using UnityEngine;

public class BitUtils{
	/// <summary>
	/// A bool is one byte, so reverse changes nothing here.
	/// </summary>
	public static byte[] GetBytes(bool value, bool reverse) {
		byte[] bytes = BitConverter.GetBytes (value);

		if (reverse) {
			Array.Reverse (bytes);
		}

		return bytes;
	}

	/// <summary>
	/// A char converts as its two-byte UTF-16 code unit.
	/// </summary>
	public static byte[] GetBytes(char value, bool reverse) {
		byte[] bytes = BitConverter.GetBytes (value);
		
		if (reverse) {
			Array.Reverse (bytes);
		}
		
		return bytes;
	}

	public static byte[] GetBytes(short value, bool reverse) {
		byte[] bytes = BitConverter.GetBytes (value);
		
		if (reverse) {
			Array.Reverse (bytes);
		}
		
		return bytes;
	}

	public static byte[] GetBytes(int value, bool reverse) {
		byte[] bytes = BitConverter.GetBytes (value);
		
		// Example for int 1 on a little-endian machine: 01 00 00 00, reversed to 00 00 00 01.
		if (reverse) {
			Array.Reverse (bytes);
		}
		
		return bytes;
	}

	public static byte[] GetBytes(long value, bool reverse) {
		byte[] bytes = BitConverter.GetBytes (value);
		
		if (reverse) {
			Array.Reverse (bytes);
		}
		
		return bytes;
	}

	/// <summary>
	/// The unsigned overloads give the same bytes as the signed ones for the same bit pattern; only
	/// the parameter type differs.
	/// </summary>
	public static byte[] GetBytes(ushort value, bool reverse) {
		byte[] bytes = BitConverter.GetBytes (value);
		
		if (reverse) {
			Array.Reverse (bytes);
		}
		
		return bytes;
	}

	public static byte[] GetBytes(uint value, bool reverse) {
		byte[] bytes = BitConverter.GetBytes (value);
		
		if (reverse) {
			Array.Reverse (bytes);
		}
		
		return bytes;
	}

	public static byte[] GetBytes(ulong value, bool reverse) {
		byte[] bytes = BitConverter.GetBytes (value);
		
		if (reverse) {
			Array.Reverse (bytes);
		}
		
		return bytes;
	}

	/// <summary>
	/// Floats give their four IEEE 754 bytes, doubles eight.
	/// </summary>
	public static byte[] GetBytes(float value, bool reverse) {
		byte[] bytes = BitConverter.GetBytes (value);
		
		if (reverse) {
			Array.Reverse (bytes);
		}
		
		return bytes;
	}

	public static byte[] GetBytes(double value, bool reverse) {
		byte[] bytes = BitConverter.GetBytes (value);
		
		if (reverse) {
			Array.Reverse (bytes);
		}
		
		return bytes;
	}

	/// <summary>
	/// There is no reverse parameter because only one byte is read; any non-zero byte gives true.
	/// </summary>
	public static bool ToBoolean(byte[] bytes, int startIndex){
		return BitConverter.ToBoolean (bytes, startIndex);
	}

	/// <summary>
	/// Both paths throw when fewer than two bytes remain after startIndex; the reverse path throws
	/// from Array.Copy before converting.
	/// </summary>
	public static char ToChar(byte[] bytes, int startIndex, bool reverse){
		if (!reverse) {
			return BitConverter.ToChar (bytes, startIndex);
		} else {
			var bytes_ = new byte[2];
			Array.Copy(bytes, startIndex, bytes_, 0, bytes_.Length);
			Array.Reverse (bytes_);
			return BitConverter.ToChar (bytes_, 0);
		}
	}

	public static float ToFloat(byte[] bytes, int startIndex, bool reverse){
		if (!reverse) {
			return BitConverter.ToSingle (bytes, startIndex);
		} else {
			var bytes_ = new byte[4];
			// The copy width matches the type read, four bytes here, so reversing it swaps exactly
			// this value's bytes and none of its neighbours.
			Array.Copy(bytes, startIndex, bytes_, 0, bytes_.Length);
			Array.Reverse (bytes_);
			return BitConverter.ToSingle (bytes_, 0);
		}
	}

	public static double ToDouble(byte[] bytes, int startIndex, bool reverse){
		if (!reverse) {
			return BitConverter.ToDouble (bytes, startIndex);
		} else {
			var bytes_ = new byte[8];
			Array.Copy(bytes, startIndex, bytes_, 0, bytes_.Length);
			Array.Reverse (bytes_);
			return BitConverter.ToDouble (bytes_, 0);
		}
	}

	/// <summary>
	/// Example with reverse on a little-endian machine: bytes 01 02 at startIndex become 02 01,
	/// which reads as 0x0102 = 258.
	/// </summary>
	public static Int16 ToInt16(byte[] bytes, int startIndex, bool reverse){
		if (!reverse) {
			return BitConverter.ToInt16 (bytes, startIndex);
		} else {
			var bytes_ = new byte[2];
			Array.Copy(bytes, startIndex, bytes_, 0, bytes_.Length);
			Array.Reverse (bytes_);
			return BitConverter.ToInt16 (bytes_, 0);
		}
	}

	public static Int32 ToInt32(byte[] bytes, int startIndex, bool reverse){
		if (!reverse) {
			return BitConverter.ToInt32 (bytes, startIndex);
		} else {
			var bytes_ = new byte[4];
			Array.Copy(bytes, startIndex, bytes_, 0, bytes_.Length);
			Array.Reverse (bytes_);
			return BitConverter.ToInt32 (bytes_, 0);
		}
	}

	public static Int64 ToInt64(byte[] bytes, int startIndex, bool reverse){
		if (!reverse) {
			return BitConverter.ToInt64 (bytes, startIndex);
		} else {
			var bytes_ = new byte[8];
			Array.Copy(bytes, startIndex, bytes_, 0, bytes_.Length);
			Array.Reverse (bytes_);
			return BitConverter.ToInt64 (bytes_, 0);
		}
	}

	public static UInt16 ToUInt16(byte[] bytes, int startIndex, bool reverse){
		if (!reverse) {
			return BitConverter.ToUInt16 (bytes, startIndex);
		} else {
			var bytes_ = new byte[2];
			Array.Copy(bytes, startIndex, bytes_, 0, bytes_.Length);
			Array.Reverse (bytes_);
			return BitConverter.ToUInt16 (bytes_, 0);
		}
	}
	
	public static UInt32 ToUInt32(byte[] bytes, int startIndex, bool reverse){
		if (!reverse) {
			return BitConverter.ToUInt32 (bytes, startIndex);
		} else {
			var bytes_ = new byte[4];
			Array.Copy(bytes, startIndex, bytes_, 0, bytes_.Length);
			Array.Reverse (bytes_);
			return BitConverter.ToUInt32 (bytes_, 0);
		}
	}
	
	/// <summary>
	/// Same pattern at eight bytes. A value read without reverse from bytes written with reverse
	/// comes back with its bytes swapped.
	/// </summary>
	public static UInt64 ToUInt64(byte[] bytes, int startIndex, bool reverse){
		if (!reverse) {
			return BitConverter.ToUInt64 (bytes, startIndex);
		} else {
			var bytes_ = new byte[8];
			Array.Copy(bytes, startIndex, bytes_, 0, bytes_.Length);
			Array.Reverse (bytes_);
			return BitConverter.ToUInt64 (bytes_, 0);
		}
	}
}
