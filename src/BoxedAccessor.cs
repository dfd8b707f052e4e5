using System;

/// <summary>
/// A node for any other object, among them a boxed System.Reflection.Pointer: a pointer reports
/// the unsigned type code of the process pointer width, which is how Subtract finds it.
/// </summary>
public sealed class BoxedAccessor : ObjectFrame
{
    private object Value;
    private Type ClrType;

    public BoxedAccessor(object value, Type type)
    {
        Value = value;
        ClrType = type;
    }

    public override Type GetClrType()
    {
        return ClrType;
    }

    public override TypeCode GetTypeCode()
    {
        if (!ClrType.IsPointer)
        {
            return base.GetTypeCode();
        }
        return IntPtr.Size == 4 ? TypeCode.UInt32 : TypeCode.UInt64;
    }

    public override BoxedValue Copy()
    {
        return new BoxedAccessor(Value, ClrType);
    }

    public override object GetValue()
    {
        return Value;
    }

    public override void SetValue(object value)
    {
        Value = value;
    }

    public override int ToInt32()
    {
        return unchecked((int)ToUInt64());
    }

    public override uint ToUInt32()
    {
        return unchecked((uint)ToUInt64());
    }

    public override long ToInt64()
    {
        return unchecked((long)ToUInt64());
    }

    public override unsafe ulong ToUInt64()
    {
        if (!ClrType.IsPointer)
        {
            throw new InvalidOperationException();
        }
        return (ulong)System.Reflection.Pointer.Unbox(Value);
    }
}
