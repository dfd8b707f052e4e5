/*
 * Defines the base node that every operand derives from. Five abstract members give its CLR type,
 * its type code, a copy and the boxed value to read or write. Each conversion has a virtual
 * default, so a subclass overrides only the forms it can give.
 */
using System;

/// <summary>
/// An interpreter value or reference. A node that has no form for a conversion refuses it with
/// InvalidOperationException, as the operations refuse an operand they can't take.
/// </summary>
public abstract class BoxedValue
{
    public abstract Type GetClrType();

    public abstract TypeCode GetTypeCode();

    public abstract BoxedValue Copy();

    public abstract object GetValue();

    public abstract void SetValue(object value);

    /// <summary>
    /// Overrides return a simpler node for the same value, and the enum test expects an Int32Value
    /// from one.
    /// </summary>
    public virtual BoxedValue Normalize()
    {
        return this;
    }

    public virtual bool ToBoolean()
    {
        throw new InvalidOperationException();
    }

    public virtual sbyte ToSByte()
    {
        throw new InvalidOperationException();
    }

    public virtual short ToInt16()
    {
        throw new InvalidOperationException();
    }

    public virtual int ToInt32()
    {
        throw new InvalidOperationException();
    }

    public virtual long ToInt64()
    {
        throw new InvalidOperationException();
    }

    public virtual byte ToByte()
    {
        throw new InvalidOperationException();
    }

    public virtual ushort ToUInt16()
    {
        throw new InvalidOperationException();
    }

    public virtual uint ToUInt32()
    {
        throw new InvalidOperationException();
    }

    public virtual ulong ToUInt64()
    {
        throw new InvalidOperationException();
    }

    public virtual float ToSingle()
    {
        throw new InvalidOperationException();
    }

    public virtual double ToDouble()
    {
        throw new InvalidOperationException();
    }

    public virtual IntPtr ToIntPtr()
    {
        throw new InvalidOperationException();
    }

    public virtual UIntPtr ToUIntPtr()
    {
        throw new InvalidOperationException();
    }

    public virtual unsafe void* ToPointer()
    {
        throw new InvalidOperationException();
    }

    /// <summary>
    /// isUnsigned asks for the bits to be read as unsigned where the target's range needs that.
    /// Int32Value and Int64Constant show the effect.
    /// </summary>
    public virtual object ConvertTo(Type type, bool isUnsigned)
    {
        throw new InvalidOperationException();
    }
}
