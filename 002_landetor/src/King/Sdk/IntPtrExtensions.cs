/*
 * Extension helpers that treat a zero IntPtr as absent: As reads a struct through StructMarshal
 * and AsString reads an ANSI string, both returning null for zero.
 */
#region

using System;
using System.Runtime.InteropServices;
using Result = King.Sdk.Result;

#endregion

namespace King.Sdk
{
public static class IntPtrExtensions
{
	public static T? As<T>(this IntPtr ptr) where T : struct
	{
		if (ptr == IntPtr.Zero)
		{
			return null;
		}

		return StructMarshal.Read<T>(ptr);
	}

	public static string AsString(this IntPtr ptr)
	{
		if (ptr == IntPtr.Zero)
		{
			return null;
		}

        return Marshal.PtrToStringAnsi(ptr);
	}

	public static bool HasValue(this IntPtr ptr)
	{
		return ptr != IntPtr.Zero;
	}
}
}
