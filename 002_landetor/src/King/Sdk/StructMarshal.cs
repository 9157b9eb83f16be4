/*
 * Reads a struct out of unmanaged memory field by field through reflection, without relying on the
 * runtime's own struct layout. Read<T> is the typed entry point and forwards to the untyped Read.
 * Read walks the public fields, reads each one at a running byte offset and advances that offset
 * by the field's native size. Nullable fields hold a pointer, and a recursive call reads the
 * memory it points to.
 */
#region

using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Object = UnityEngine.Object;

#endregion

namespace King.Sdk
{
    public static class StructMarshal
    {
        public static T Read<T>(IntPtr ptr) where T : struct
        {
            return (T)Read(ptr, typeof(T));
        }

        /// <summary>
        /// Offsets are packed with no alignment padding. For example, fields int, bool, string in a
        /// 64-bit process are read at offsets 0, 4 and 8.
        /// </summary>
        public static object Read(IntPtr ptr, Type type)
        {
            // The instance is kept as a boxed object so that FieldInfo.SetValue writes into this
            // one box; setting fields on an unboxed struct copy would be lost.
            object value = Activator.CreateInstance(type);

            FieldInfo[] fields = type.GetFields();
            int offset = 0;
            for (int i = 0; i < fields.Length; i++)
            {
                FieldInfo field = fields[i];
                Type fieldType = field.FieldType;

                // Enums are always read as 32 bits, but the offset moves by the size of the enum's
                // underlying type.
                if (fieldType.IsEnum)
                {
                    int enumValue = Marshal.ReadInt32(ptr, offset);

                    field.SetValue(value, enumValue);
                    offset += Marshal.SizeOf(Enum.GetUnderlyingType(fieldType));
                }
                else if (fieldType == typeof(int))
                {
                    int returnValue = Marshal.ReadInt32(ptr, offset);

                    field.SetValue(value, returnValue);
                    offset += Marshal.SizeOf(fieldType);
                }
                else if (fieldType == typeof(uint))
                {
                    // The signed bits are cast unchanged, so a stored -1 becomes 4294967295.
                    uint returnValue = (uint)Marshal.ReadInt32(ptr, offset);

                    field.SetValue(value, returnValue);
                    offset += Marshal.SizeOf(fieldType);
                }
                else if (fieldType == typeof(long))
                {
                    long returnValue = Marshal.ReadInt64(ptr, offset);

                    field.SetValue(value, returnValue);
                    offset += Marshal.SizeOf(fieldType);
                }
                else if (fieldType == typeof(ulong))
                {
                    ulong returnValue = (ulong)Marshal.ReadInt64(ptr, offset);

                    field.SetValue(value, returnValue);
                    offset += Marshal.SizeOf(fieldType);
                }
                else if (fieldType == typeof(float))
                {
                    // The 32 bits are reinterpreted as a float rather than converted numerically.
                    int returnValue = Marshal.ReadInt32(ptr, offset);
                    byte[] bytes = BitConverter.GetBytes(returnValue);
                    float floatValue = BitConverter.ToSingle(bytes, 0);
                    field.SetValue(value, floatValue);
                    offset += Marshal.SizeOf(fieldType);
                }
                else if (fieldType == typeof(bool))
                {
                    // Only the first byte is tested, so any nonzero value there is true, yet the
                    // field occupies four bytes.
                    bool returnValue = Marshal.ReadByte(ptr, offset) > 0;

                    field.SetValue(value, returnValue);
                    offset += 4;
                }
                else if (fieldType == typeof(string))
                {
                    IntPtr str = Marshal.ReadIntPtr(ptr, offset);
                    string returnValue = Marshal.PtrToStringAnsi(str);

                    field.SetValue(value, returnValue);
                    // A pointer is 4 or 8 bytes depending on the process.
                    offset += Marshal.SizeOf(ptr);
                }
                else if (Nullable.GetUnderlyingType(fieldType) != null)
                {
                    Type actualType = Nullable.GetUnderlyingType(fieldType);

                    IntPtr fieldValuePtr = Marshal.ReadIntPtr(ptr, offset);

                    if (fieldValuePtr != IntPtr.Zero)
                    {
                        object actualValue = Read(fieldValuePtr, actualType);
                        field.SetValue(value, actualValue);
                    }
                    else
                    {
                        field.SetValue(value, null);
                    }

                    offset += Marshal.SizeOf(ptr);
                }
            }

            return value;
        }
    }
}
