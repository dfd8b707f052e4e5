/*
 * Evaluates binary arithmetic on BoxedValue operands. Each operation picks a common type code with
 * MergeTypeCodes (Remainder uses only the left operand's code), reads both operands at that width,
 * signed or unsigned according to the caller's flag, and wraps the result in a new Int32Value,
 * Int64Constant, FloatValue or DoubleValue. Only Subtract handles the UInt32 and UInt64 codes,
 * where it builds a boxed pointer from the computed difference. Codes no operation handles end in
 * InvalidOperationException.
 */
using System;
using System.Reflection;

public partial class ArithmeticEvaluator
{
    /// <summary>
    /// Declared unsafe because the UInt32 and UInt64 branches turn an integer difference into a raw
    /// pointer via IntPtr.ToPointer and Pointer.Box.
    /// </summary>
    public unsafe BoxedValue Subtract(BoxedValue left, BoxedValue right, bool checkOverflow, bool isUnsigned)
    {
        TypeCode typeCode = MergeTypeCodes(left, right);
        switch (typeCode)
        {
            case TypeCode.Int32:
                {
                    int result;
                    if (isUnsigned)
                    {
                        uint a = left.ToUInt32();
                        uint b = right.ToUInt32();
                        // Unsigned mode subtracts as uint and reinterprets the bits as int: 1 - 2
                        // unchecked gives 0xFFFFFFFF, stored as -1, while checked throws
                        // OverflowException because uint cannot go below zero.
                        result = unchecked((int)(checkOverflow ? checked(a - b) : unchecked(a - b)));
                    }
                    else
                    {
                        int a = left.ToInt32();
                        int b = right.ToInt32();
                        // In signed mode checked only throws when the true difference leaves the
                        // int range, for example int.MinValue - 1.
                        result = checkOverflow ? checked(a - b) : unchecked(a - b);
                    }
                    return new Int32Value(result);
                }
            case TypeCode.UInt32:
                {
                    int offset;
                    if (isUnsigned)
                    {
                        uint a = left.ToUInt32();
                        uint b = right.ToUInt32();
                        // The offset is computed by the same signed or unsigned rule as the Int32
                        // branch, from both operands read as 32-bit values.
                        offset = unchecked((int)(checkOverflow ? checked(a - b) : unchecked(a - b)));
                    }
                    else
                    {
                        int a = left.ToInt32();
                        int b = right.ToInt32();
                        offset = checkOverflow ? checked(a - b) : unchecked(a - b);
                    }
                    // Picks the operand whose own code equals the merged code; that operand is
                    // cast to BoxedAccessor, and its CLR type is reused for the new pointer.
                    BoxedAccessor pointer = (BoxedAccessor)(left.GetTypeCode() != typeCode ? right : left);
                    IntPtr address = new IntPtr(offset);
                    // The difference becomes the pointer's address, boxed with the pointer type of
                    // the chosen operand, and is wrapped in a new BoxedAccessor of that same type.
                    return new BoxedAccessor(Pointer.Box(address.ToPointer(), pointer.GetClrType()), pointer.GetClrType());
                }
            case TypeCode.Int64:
                {
                    long result;
                    if (isUnsigned)
                    {
                        ulong a = left.ToUInt64();
                        ulong b = right.ToUInt64();
                        // Same bit reinterpretation as the 32-bit branch, now at 64 bits: 0UL -
                        // 1UL unchecked is ulong.MaxValue, stored as -1L.
                        result = unchecked((long)(checkOverflow ? checked(a - b) : unchecked(a - b)));
                    }
                    else
                    {
                        long a = left.ToInt64();
                        long b = right.ToInt64();
                        result = checkOverflow ? checked(a - b) : unchecked(a - b);
                    }
                    return new Int64Constant(result);
                }
            case TypeCode.UInt64:
                {
                    long offset;
                    if (isUnsigned)
                    {
                        ulong a = left.ToUInt64();
                        ulong b = right.ToUInt64();
                        offset = unchecked((long)(checkOverflow ? checked(a - b) : unchecked(a - b)));
                    }
                    else
                    {
                        long a = left.ToInt64();
                        long b = right.ToInt64();
                        offset = checkOverflow ? checked(a - b) : unchecked(a - b);
                    }
                    // As in the UInt32 branch, the operand carrying the merged code supplies the
                    // pointer type, and the 64-bit offset becomes the address.
                    BoxedAccessor pointer = (BoxedAccessor)(left.GetTypeCode() != typeCode ? right : left);
                    IntPtr address = new IntPtr(offset);
                    return new BoxedAccessor(Pointer.Box(address.ToPointer(), pointer.GetClrType()), pointer.GetClrType());
                }
            case TypeCode.Single:
                {
                    // For floating-point codes the unsigned flag only decides whether each operand
                    // goes through Normalize before conversion; no overflow check applies.
                    float a = (isUnsigned ? left.Normalize() : left).ToSingle();
                    float b = (isUnsigned ? right.Normalize() : right).ToSingle();
                    return new FloatValue(a - b);
                }
            case TypeCode.Double:
                {
                    double a = (isUnsigned ? left.Normalize() : left).ToDouble();
                    double b = (isUnsigned ? right.Normalize() : right).ToDouble();
                    return new DoubleValue(a - b);
                }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Unlike Subtract, there is no UInt32 or UInt64 case here, so those merged codes fall to the
    /// default branch and throw.
    /// </summary>
    public BoxedValue Multiply(BoxedValue left, BoxedValue right, bool checkOverflow, bool isUnsigned)
    {
        TypeCode typeCode = MergeTypeCodes(left, right);
        switch (typeCode)
        {
            case TypeCode.Int32:
                {
                    int result;
                    if (isUnsigned)
                    {
                        uint a = left.ToUInt32();
                        uint b = right.ToUInt32();
                        // Unsigned checked multiplication throws once the product exceeds
                        // uint.MaxValue, for example 0x10000 * 0x10000; unchecked it keeps the low
                        // 32 bits, here 0.
                        result = unchecked((int)(checkOverflow ? checked(a * b) : unchecked(a * b)));
                    }
                    else
                    {
                        int a = left.ToInt32();
                        int b = right.ToInt32();
                        result = checkOverflow ? checked(a * b) : unchecked(a * b);
                    }
                    return new Int32Value(result);
                }
            case TypeCode.Int64:
                {
                    long result;
                    if (isUnsigned)
                    {
                        ulong a = left.ToUInt64();
                        ulong b = right.ToUInt64();
                        result = unchecked((long)(checkOverflow ? checked(a * b) : unchecked(a * b)));
                    }
                    else
                    {
                        long a = left.ToInt64();
                        long b = right.ToInt64();
                        // Signed checked multiplication throws when the product leaves the long
                        // range; unchecked keeps the low 64 bits of the product.
                        result = checkOverflow ? checked(a * b) : unchecked(a * b);
                    }
                    return new Int64Constant(result);
                }
            case TypeCode.Single:
                {
                    float a = (isUnsigned ? left.Normalize() : left).ToSingle();
                    float b = (isUnsigned ? right.Normalize() : right).ToSingle();
                    return new FloatValue(a * b);
                }
            case TypeCode.Double:
                {
                    double a = (isUnsigned ? left.Normalize() : left).ToDouble();
                    double b = (isUnsigned ? right.Normalize() : right).ToDouble();
                    return new DoubleValue(a * b);
                }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Takes no overflow flag, and integer division is written without a checked context.
    /// </summary>
    public BoxedValue Divide(BoxedValue left, BoxedValue right, bool isUnsigned)
    {
        TypeCode typeCode = MergeTypeCodes(left, right);
        switch (typeCode)
        {
            case TypeCode.Int32:
                {
                    int result;
                    if (isUnsigned)
                    {
                        uint a = left.ToUInt32();
                        uint b = right.ToUInt32();
                        // A zero divisor throws DivideByZeroException here and in every other
                        // integer branch of Divide.
                        result = unchecked((int)(a / b));
                    }
                    else
                    {
                        int a = left.ToInt32();
                        int b = right.ToInt32();
                        // Besides a zero divisor, int.MinValue / -1 throws OverflowException,
                        // because the true quotient does not fit in int.
                        result = a / b;
                    }
                    return new Int32Value(result);
                }
            case TypeCode.Int64:
                {
                    long result;
                    if (isUnsigned)
                    {
                        ulong a = left.ToUInt64();
                        ulong b = right.ToUInt64();
                        result = unchecked((long)(a / b));
                    }
                    else
                    {
                        long a = left.ToInt64();
                        long b = right.ToInt64();
                        result = a / b;
                    }
                    return new Int64Constant(result);
                }
            case TypeCode.Single:
                {
                    float a = (isUnsigned ? left.Normalize() : left).ToSingle();
                    float b = (isUnsigned ? right.Normalize() : right).ToSingle();
                    // Floating-point division by zero does not throw; it yields an infinity or NaN
                    // according to IEEE 754.
                    return new FloatValue(a / b);
                }
            case TypeCode.Double:
                {
                    double a = (isUnsigned ? left.Normalize() : left).ToDouble();
                    double b = (isUnsigned ? right.Normalize() : right).ToDouble();
                    return new DoubleValue(a / b);
                }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Dispatches on the left operand's code alone, and only Int32 and Int64 are accepted; the
    /// right operand is converted to the same width whatever its own code is.
    /// </summary>
    public BoxedValue Remainder(BoxedValue left, BoxedValue right, bool isUnsigned)
    {
        TypeCode typeCode = left.GetTypeCode();
        if (typeCode == TypeCode.Int32)
        {
            if (isUnsigned)
            {
                uint a = left.ToUInt32();
                uint b = right.ToUInt32();
                // Unsigned remainder works on the bit patterns: 0xFFFFFFFF (stored as -1) % 10
                // gives 4294967295 % 10 = 5.
                return new Int32Value(unchecked((int)(a % b)));
            }
            int x = left.ToInt32();
            int y = right.ToInt32();
            // The signed remainder takes the dividend's sign, so -7 % 3 is -1; a zero divisor
            // throws DivideByZeroException.
            return new Int32Value(x % y);
        }
        if (typeCode == TypeCode.Int64)
        {
            if (isUnsigned)
            {
                ulong a = left.ToUInt64();
                ulong b = right.ToUInt64();
                return new Int64Constant(unchecked((long)(a % b)));
            }
            long x = left.ToInt64();
            long y = right.ToInt64();
            return new Int64Constant(x % y);
        }
        // Reached for every left-operand code other than Int32 and Int64, floating-point codes
        // included.
        throw new InvalidOperationException();
    }

    /// <summary>
    /// Gives the wider of the two operands' type codes, in the order Int32 &lt; UInt32 &lt; Int64
    /// &lt; UInt64 &lt; Single &lt; Double; any other code is passed on, so it reaches the
    /// operation's default branch.
    /// </summary>
    private static TypeCode MergeTypeCodes(BoxedValue left, BoxedValue right)
    {
        TypeCode leftType = left.GetTypeCode();
        TypeCode rightType = right.GetTypeCode();
        // A left code outside the numeric span is returned unchanged, so the calling operation
        // falls to its default branch and throws.
        if (leftType < TypeCode.Int32 || leftType > TypeCode.Double)
        {
            return leftType;
        }
        if (rightType < TypeCode.Int32 || rightType > TypeCode.Double)
        {
            return rightType;
        }
        // The TypeCode enum values rise in the documented order, so the larger value is the wider
        // type: Int32 with Int64 merges to Int64, and UInt64 with Single merges to Single.
        return leftType > rightType ? leftType : rightType;
    }
}
