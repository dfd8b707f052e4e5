using System;

/// <summary>
/// A node holding an object; CompareOperands compares Object operands by reference.
/// </summary>
public abstract class ObjectFrame : BoxedValue
{
    public override TypeCode GetTypeCode()
    {
        return TypeCode.Object;
    }
}
