/*
 * Wraps storage locations and native-sized values so an expression evaluator can read, write and
 * convert them through one node interface. Location nodes (delegating, pair, field, array element,
 * pointer) hold no value of their own: GetValue and SetValue reach the underlying target, and Copy
 * returns a node aimed at the same target, so writes through a copy land in the same storage.
 * Value nodes for IntPtr, UIntPtr and enums keep the raw value plus an inner integer node built
 * from it. They forward type code and numeric conversions to that inner node and rebuild it on
 * every SetValue, choosing 32- or 64-bit by IntPtr.Size.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;

public partial class ArithmeticEvaluator
{
    /// <summary>
    /// Forwards type, reads and writes to another node, adding one level of indirection; its truth
    /// value reports only whether a target is present, not what the target holds.
    /// </summary>
    public sealed class DelegatingNode : ValueAccessorBase
    {
        private BoxedValue Target;

        public DelegatingNode(BoxedValue target)
        {
            Target = target;
        }

        public override Type GetClrType()
        {
            return Target.GetClrType();
        }

        public override BoxedValue Copy()
        {
            return new DelegatingNode(Target);
        }

        public override object GetValue()
        {
            return Target.GetValue();
        }

        public override void SetValue(object value)
        {
            Target.SetValue(value);
        }

        public override bool ToBoolean()
        {
            return Target != null;
        }
    }

    /// <summary>
    /// A location backed by two nodes where First is authoritative: type and reads come from First,
    /// and each write is mirrored into Second.
    /// </summary>
    public sealed class PairNode : ValueAccessorBase
    {
        private BoxedValue First;
        private BoxedValue Second;

        public PairNode(BoxedValue first, BoxedValue second)
        {
            First = first;
            Second = second;
        }

        public override Type GetClrType()
        {
            return First.GetClrType();
        }

        public override BoxedValue Copy()
        {
            return new PairNode(First, Second);
        }

        public override object GetValue()
        {
            return First.GetValue();
        }

        public override void SetValue(object value)
        {
            // Second is given First's value as read back after the store, not the raw argument, so
            // if First's store changes the value, Second still ends up matching First.
            First.SetValue(value);
            Second.SetValue(First.GetValue());
        }

        public override bool ToBoolean()
        {
            return First != null;
        }
    }

    /// <summary>
    /// Instance is the object whose field is accessed; for a static field FieldInfo ignores it, so
    /// null is acceptable there.
    /// </summary>
    public sealed class FieldNode : ValueAccessorBase
    {
        private FieldInfo Field;
        private object Instance;

        public FieldNode(FieldInfo field, object instance)
        {
            Field = field;
            Instance = instance;
        }

        public override Type GetClrType()
        {
            return Field.FieldType;
        }

        public override BoxedValue Copy()
        {
            return new FieldNode(Field, Instance);
        }

        public override object GetValue()
        {
            return Field.GetValue(Instance);
        }

        public override void SetValue(object value)
        {
            // FieldInfo.SetValue throws ArgumentException when the value cannot be assigned to the
            // field's type.
            Field.SetValue(Instance, value);
        }
    }

    /// <summary>
    /// One element of a single-dimensional array, addressed by index; the element type comes from
    /// the array's runtime type, and an out-of-range index throws on access.
    /// </summary>
    public sealed class ArrayElementNode : ValueAccessorBase
    {
        private System.Array Array;
        private int Index;

        public ArrayElementNode(System.Array array, int index)
        {
            Array = array;
            Index = index;
        }

        public override Type GetClrType()
        {
            return Array.GetType().GetElementType();
        }

        public override BoxedValue Copy()
        {
            return new ArrayElementNode(Array, Index);
        }

        public override object GetValue()
        {
            return Array.GetValue(Index);
        }

        public override void SetValue(object value)
        {
            Array.SetValue(value, Index);
        }

        /// <summary>
        /// Builds a one-off dynamic method typed (array, int) → UIntPtr, because the element type
        /// is known only at run time and plain C# cannot take the address of an element of such an
        /// array; a new method is emitted on every call.
        /// </summary>
        public override UIntPtr ToUIntPtr()
        {
            Type[] parameterTypes = { Array.GetType(), typeof(int) };
            // The module argument ties the method to the evaluator's module, and true skips
            // visibility checks on the types it touches.
            DynamicMethod method = new DynamicMethod("", typeof(UIntPtr), parameterTypes, typeof(ArithmeticEvaluator).Module, true);
            ILGenerator il = method.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            // Ldelema pushes a managed reference to the element at the index, checking the index
            // and element type; Conv_U then turns that reference into a native unsigned integer,
            // the raw address.
            il.Emit(OpCodes.Ldelema, Array.GetType().GetElementType());
            il.Emit(OpCodes.Conv_U);
            il.Emit(OpCodes.Ret);
            // Invoke returns the UIntPtr boxed, so it is unboxed here.
            return (UIntPtr)method.Invoke(null, new object[] { Array, Index });
        }
    }

    /// <summary>
    /// Holds a reflection method or constructor; its value is the MethodBase object itself, and
    /// ToBoolean tells whether one is held.
    /// </summary>
    public sealed class MethodNode : ObjectFrame
    {
        private MethodBase Method;

        public MethodNode(MethodBase method)
        {
            Method = method;
        }

        public override Type GetClrType()
        {
            return typeof(MethodBase);
        }

        public override BoxedValue Copy()
        {
            return new MethodNode(Method);
        }

        public override object GetValue()
        {
            return Method;
        }

        public override void SetValue(object value)
        {
            // The cast throws InvalidCastException for anything but a MethodBase; null is accepted
            // and then makes ToBoolean false.
            Method = (MethodBase)value;
        }

        public override bool ToBoolean()
        {
            return Method != null;
        }

        public override IntPtr ToIntPtr()
        {
            // Returns the native entry point that the runtime method handle reports.
            return Method.MethodHandle.GetFunctionPointer();
        }
    }

    /// <summary>
    /// Pointer is the stored value; Inner is a platform-width integer node built from it that
    /// answers every numeric conversion, so the constructor and SetValue always refresh both
    /// together.
    /// </summary>
    public sealed class IntPtrValue : ObjectFrame
    {
        private IntPtr Pointer;
        private BoxedValue Inner;

        public IntPtrValue(IntPtr value)
        {
            Pointer = value;
            Inner = CreatePointerNode(Pointer);
        }

        /// <summary>
        /// Pointer width picks the node: with IntPtr.Size 4 the pointer becomes Int32Value,
        /// otherwise Int64Constant, e.g. 0x1000 on a 64-bit process becomes Int64Constant(4096).
        /// </summary>
        private static BoxedValue CreatePointerNode(IntPtr value)
        {
            if (IntPtr.Size == 4)
            {
                return new Int32Value(value.ToInt32());
            }
            return new Int64Constant(value.ToInt64());
        }

        public override Type GetClrType()
        {
            return typeof(IntPtr);
        }

        public override TypeCode GetTypeCode()
        {
            return Inner.GetTypeCode();
        }

        public override BoxedValue Copy()
        {
            return new IntPtrValue(Pointer);
        }

        public override object GetValue()
        {
            return Pointer;
        }

        public override void SetValue(object value)
        {
            // Only a boxed IntPtr is accepted; any other type throws InvalidCastException.
            Pointer = (IntPtr)value;
            Inner = CreatePointerNode(Pointer);
        }

        public override bool ToBoolean()
        {
            return Pointer != IntPtr.Zero;
        }

        public override sbyte ToSByte()
        {
            return Inner.ToSByte();
        }

        public override short ToInt16()
        {
            return Inner.ToInt16();
        }

        public override int ToInt32()
        {
            return Inner.ToInt32();
        }

        public override long ToInt64()
        {
            return Inner.ToInt64();
        }

        public override byte ToByte()
        {
            return Inner.ToByte();
        }

        public override ushort ToUInt16()
        {
            return Inner.ToUInt16();
        }

        public override uint ToUInt32()
        {
            return Inner.ToUInt32();
        }

        public override ulong ToUInt64()
        {
            return Inner.ToUInt64();
        }

        public override float ToSingle()
        {
            return Inner.ToSingle();
        }

        public override double ToDouble()
        {
            return Inner.ToDouble();
        }

        public override IntPtr ToIntPtr()
        {
            // IntPtr is returned unchanged, while ToUIntPtr goes through Inner's conversion.
            return Pointer;
        }

        public override UIntPtr ToUIntPtr()
        {
            return Inner.ToUIntPtr();
        }

        public override unsafe void* ToPointer()
        {
            return Pointer.ToPointer();
        }

        public override object ConvertTo(Type type, bool isUnsigned)
        {
            return Inner.ConvertTo(type, isUnsigned);
        }
    }

    /// <summary>
    /// The unsigned counterpart of IntPtrValue: Value is stored as given, and Inner holds the same
    /// bits as a signed integer for conversions.
    /// </summary>
    public sealed class UIntPtrNode : ObjectFrame
    {
        private UIntPtr Value;
        private BoxedValue Inner;

        public UIntPtrNode(UIntPtr value)
        {
            Value = value;
            Inner = CreateNode(Value);
        }

        /// <summary>
        /// The casts reinterpret unsigned bits as signed in the default unchecked context: on a
        /// 32-bit process 0xFFFFFFFF becomes Int32Value(-1), and on a 64-bit process ulong.MaxValue
        /// becomes Int64Constant(-1).
        /// </summary>
        private static BoxedValue CreateNode(UIntPtr value)
        {
            if (IntPtr.Size == 4)
            {
                return new Int32Value((int)value.ToUInt32());
            }
            return new Int64Constant((long)value.ToUInt64());
        }

        public override Type GetClrType()
        {
            return typeof(UIntPtr);
        }

        public override TypeCode GetTypeCode()
        {
            return Inner.GetTypeCode();
        }

        public override BoxedValue Copy()
        {
            return new UIntPtrNode(Value);
        }

        public override object GetValue()
        {
            return Value;
        }

        public override void SetValue(object value)
        {
            Value = (UIntPtr)value;
            Inner = CreateNode(Value);
        }

        public override bool ToBoolean()
        {
            return Value != UIntPtr.Zero;
        }

        public override sbyte ToSByte()
        {
            return Inner.ToSByte();
        }

        public override short ToInt16()
        {
            return Inner.ToInt16();
        }

        public override int ToInt32()
        {
            return Inner.ToInt32();
        }

        public override long ToInt64()
        {
            return Inner.ToInt64();
        }

        public override byte ToByte()
        {
            return Inner.ToByte();
        }

        public override ushort ToUInt16()
        {
            return Inner.ToUInt16();
        }

        public override uint ToUInt32()
        {
            return Inner.ToUInt32();
        }

        public override ulong ToUInt64()
        {
            return Inner.ToUInt64();
        }

        public override float ToSingle()
        {
            return Inner.ToSingle();
        }

        public override double ToDouble()
        {
            return Inner.ToDouble();
        }

        public override IntPtr ToIntPtr()
        {
            // IntPtr goes through Inner, while ToUIntPtr returns the stored value directly.
            return Inner.ToIntPtr();
        }

        public override UIntPtr ToUIntPtr()
        {
            return Value;
        }

        public override unsafe void* ToPointer()
        {
            return Value.ToPointer();
        }

        public override object ConvertTo(Type type, bool isUnsigned)
        {
            return Inner.ConvertTo(type, isUnsigned);
        }
    }

    /// <summary>
    /// Keeps the enum object for GetValue and type, and an integer node from its underlying value
    /// for the type code, normalization and numeric conversions.
    /// </summary>
    public sealed class EnumNode : ObjectFrame
    {
        private System.Enum Enum;
        private BoxedValue Inner;

        public EnumNode(System.Enum value)
        {
            // Null is rejected here and in SetValue because CreateEnumNode needs a value to read
            // its underlying type code.
            if (value == null)
            {
                throw new ArgumentException();
            }
            Enum = value;
            Inner = CreateEnumNode(Enum);
        }

        /// <summary>
        /// Chooses by the underlying type code: types up to 32 bits give Int32Value, 64-bit types
        /// give Int64Constant. Unsigned values are read unsigned and then cast, so a UInt32 value
        /// 4000000000 becomes -294967296 and a UInt64 max becomes -1, while a Byte 200 stays 200.
        /// Other underlying types, such as Char, throw.
        /// </summary>
        private static BoxedValue CreateEnumNode(System.Enum value)
        {
            switch (value.GetTypeCode())
            {
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                    return new Int32Value(Convert.ToInt32(value));
                case TypeCode.Byte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                    return new Int32Value((int)Convert.ToUInt32(value));
                case TypeCode.Int64:
                    return new Int64Constant(Convert.ToInt64(value));
                case TypeCode.UInt64:
                    return new Int64Constant((long)Convert.ToUInt64(value));
                default:
                    throw new InvalidOperationException();
            }
        }

        public override BoxedValue Normalize()
        {
            // Returns Inner's normalized form, so the result no longer carries the enum type.
            return Inner.Normalize();
        }

        public override Type GetClrType()
        {
            // Reports the enum's own type, while GetTypeCode reports Inner's.
            return Enum.GetType();
        }

        public override TypeCode GetTypeCode()
        {
            return Inner.GetTypeCode();
        }

        public override BoxedValue Copy()
        {
            return new EnumNode(Enum);
        }

        public override object GetValue()
        {
            return Enum;
        }

        public override void SetValue(object value)
        {
            if (value == null)
            {
                throw new ArgumentException();
            }
            Enum = (System.Enum)value;
            Inner = CreateEnumNode(Enum);
        }

        public override byte ToByte()
        {
            return Inner.ToByte();
        }

        public override sbyte ToSByte()
        {
            return Inner.ToSByte();
        }

        public override short ToInt16()
        {
            return Inner.ToInt16();
        }

        public override ushort ToUInt16()
        {
            return Inner.ToUInt16();
        }

        public override int ToInt32()
        {
            return Inner.ToInt32();
        }

        public override uint ToUInt32()
        {
            return Inner.ToUInt32();
        }

        public override long ToInt64()
        {
            return Inner.ToInt64();
        }

        public override ulong ToUInt64()
        {
            return Inner.ToUInt64();
        }

        public override float ToSingle()
        {
            return Inner.ToSingle();
        }

        public override double ToDouble()
        {
            return Inner.ToDouble();
        }

        public override IntPtr ToIntPtr()
        {
            // Reads 64 or 32 bits signed by pointer width into a long; on a 32-bit process the
            // value came from ToInt32, so it always fits the 32-bit IntPtr constructor.
            long value;
            if (IntPtr.Size != 4)
            {
                value = ToInt64();
            }
            else
            {
                value = ToInt32();
            }
            return new IntPtr(value);
        }

        public override UIntPtr ToUIntPtr()
        {
            // Same width choice as ToIntPtr, but read through the unsigned conversions.
            ulong value;
            if (IntPtr.Size == 4)
            {
                value = ToUInt32();
            }
            else
            {
                value = ToUInt64();
            }
            return new UIntPtr(value);
        }

        public override object ConvertTo(Type type, bool isUnsigned)
        {
            return Inner.ConvertTo(type, isUnsigned);
        }
    }

    /// <summary>
    /// A typed view of unmanaged memory: Pointer is the address and ValueType the type expected
    /// there, with reads and writes done by marshaling.
    /// </summary>
    public sealed class PointerReference : ValueAccessorBase
    {
        private IntPtr Pointer;
        private System.Type ValueType;

        public PointerReference(IntPtr pointer, System.Type valueType)
        {
            Pointer = pointer;
            ValueType = valueType;
        }

        public override Type GetClrType()
        {
            // Reports the reflection Pointer type with TypeCode.Empty rather than the pointed-to
            // type.
            return typeof(System.Reflection.Pointer);
        }

        public override TypeCode GetTypeCode()
        {
            return TypeCode.Empty;
        }

        public override BoxedValue Copy()
        {
            return new PointerReference(Pointer, ValueType);
        }

        public override object GetValue()
        {
            // Only value types are read; PtrToStructure copies the bytes into a new boxed object,
            // so later changes to that memory do not show in it. A reference type throws
            // InvalidOperationException.
            if (ValueType.IsValueType)
            {
                return Marshal.PtrToStructure(Pointer, ValueType);
            }
            throw new InvalidOperationException();
        }

        public override void SetValue(object value)
        {
            // The layout comes from the value's runtime type, not ValueType; false means whatever
            // structure was at the address is overwritten without first being freed.
            Marshal.StructureToPtr(value, Pointer, false);
        }
    }
}
