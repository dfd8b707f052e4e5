/*
 * Folds constant operands for the bitwise, shift, negation and complement operators, and orders
 * two boxed values. The binary bitwise folds pick the operand kind through MergeTypeCodes, while
 * the unary and shift folds switch on the type code of the sole or left operand. Int32 results are
 * wrapped in Int32Value and Int64 results in Int64Constant. Type codes that are not handled raise
 * InvalidOperationException.
 */
using System;

public partial class ArithmeticEvaluator {
	/// <summary>
	/// Combines the operands with exclusive or at the width MergeTypeCodes selects; for example, 6
	/// ^ 3 on Int32 gives 5.
	/// </summary>
	public BoxedValue FoldXor(BoxedValue left, BoxedValue right) {
		switch (MergeTypeCodes(left, right)) {
		case TypeCode.Int32:
			return new Int32Value(left.ToInt32() ^ right.ToInt32());
		case TypeCode.Int64:
			return new Int64Constant(left.ToInt64() ^ right.ToInt64());
		case TypeCode.Single:
			return new FloatValue(IntPtr.Size == 4 ? float.NaN : 0f);
		case TypeCode.Double:
			return new DoubleValue(IntPtr.Size == 4 ? double.NaN : 0d);
		default:
			throw new InvalidOperationException();
		}
	}

	/// <summary>
	/// Combines the operands with bitwise or; for example, 4 | 1 on Int32 gives 5.
	/// </summary>
	public BoxedValue FoldOr(BoxedValue left, BoxedValue right) {
		switch (MergeTypeCodes(left, right)) {
		case TypeCode.Int32:
			return new Int32Value(left.ToInt32() | right.ToInt32());
		case TypeCode.Int64:
			return new Int64Constant(left.ToInt64() | right.ToInt64());
		case TypeCode.Single:
			return new FloatValue(IntPtr.Size == 4 ? float.NaN : 0f);
		case TypeCode.Double:
			return new DoubleValue(IntPtr.Size == 4 ? double.NaN : 0d);
		default:
			throw new InvalidOperationException();
		}
	}

	/// <summary>
	/// Combines the operands with bitwise and; for example, 6 &amp; 3 on Int32 gives 2.
	/// </summary>
	public BoxedValue FoldAnd(BoxedValue left, BoxedValue right) {
		switch (MergeTypeCodes(left, right)) {
		case TypeCode.Int32:
			return new Int32Value(left.ToInt32() & right.ToInt32());
		case TypeCode.Int64:
			return new Int64Constant(left.ToInt64() & right.ToInt64());
		case TypeCode.Single:
			return new FloatValue(IntPtr.Size == 4 ? float.NaN : 0f);
		case TypeCode.Double:
			return new DoubleValue(IntPtr.Size == 4 ? double.NaN : 0d);
		default:
			throw new InvalidOperationException();
		}
	}

	/// <summary>
	/// Returns defaultResult unchanged when neither operand is Object, Double, Single, Int64 or
	/// Int32, because no branch then overwrites result.
	/// </summary>
	public int CompareOperands(BoxedValue left, BoxedValue right, bool unsigned, int defaultResult) {
		int result = defaultResult;
		TypeCode leftType = left.GetTypeCode();
		TypeCode rightType = right.GetTypeCode();

		// Object operands are compared by reference. Equal references give 0; otherwise a non-null
		// right gives -1 and a null right gives 1.
		if (leftType == TypeCode.Object || rightType == TypeCode.Object) {
			object leftValue = left.GetValue();
			object rightValue = right.GetValue();
			if (leftValue == rightValue)
				return 0;
			return rightValue != null ? -1 : 1;
		}

		// The widest kind present wins, in the order Double, Single, Int64, Int32, so an Int32
		// compared with an Int64 is widened to 64 bits.
		if (leftType == TypeCode.Double || rightType == TypeCode.Double) {
			result = left.ToDouble().CompareTo(right.ToDouble());
		}
		else if (leftType == TypeCode.Single || rightType == TypeCode.Single) {
			result = left.ToSingle().CompareTo(right.ToSingle());
		}
		else if (leftType == TypeCode.Int64 || rightType == TypeCode.Int64) {
			// The unsigned path reinterprets the bits, so -1 ranks above 1 because it reads as the
			// largest unsigned value.
			if (unsigned)
				result = left.ToUInt64().CompareTo(right.ToUInt64());
			else
				result = left.ToInt64().CompareTo(right.ToInt64());
		}
		else if (leftType == TypeCode.Int32 || rightType == TypeCode.Int32) {
			if (unsigned)
				result = left.ToUInt32().CompareTo(right.ToUInt32());
			else
				result = left.ToInt32().CompareTo(right.ToInt32());
		}

		// Reduces whatever CompareTo returns to exactly -1, 0 or 1.
		if (result < 0)
			return -1;
		if (result > 0)
			return 1;
		return 0;
	}

	/// <summary>
	/// Only integer kinds have a bitwise complement; for example, ~5 on Int32 gives -6.
	/// </summary>
	public BoxedValue FoldComplement(BoxedValue value) {
		TypeCode typeCode = value.GetTypeCode();
		if (typeCode == TypeCode.Int32)
			return new Int32Value(~value.ToInt32());
		if (typeCode == TypeCode.Int64)
			return new Int64Constant(~value.ToInt64());
		throw new InvalidOperationException();
	}

	public BoxedValue FoldNegate(BoxedValue value) {
		switch (value.GetTypeCode()) {
		case TypeCode.Int32:
			return new Int32Value(-value.ToInt32());
		case TypeCode.Int64:
			return new Int64Constant(-value.ToInt64());
		case TypeCode.Single:
			return new FloatValue(-value.ToSingle());
		case TypeCode.Double:
			return new DoubleValue(-value.ToDouble());
		default:
			throw new InvalidOperationException();
		}
	}

	/// <summary>
	/// The count is masked to 5 bits for Int32 and 6 bits for Int64, so a count of 33 on Int32
	/// shifts by 1. For -8 shifted by 1, the unsigned path fills with zeros and gives 0x7FFFFFFC,
	/// while the signed path gives -4.
	/// </summary>
	public BoxedValue FoldShiftRight(BoxedValue left, BoxedValue right, bool unsigned) {
		TypeCode typeCode = left.GetTypeCode();
		if (typeCode == TypeCode.Int32) {
			if (unsigned)
				return new Int32Value((int)(left.ToUInt32() >> (right.ToInt32() & 31)));
			return new Int32Value(left.ToInt32() >> (right.ToInt32() & 31));
		}
		if (typeCode == TypeCode.Int64) {
			if (unsigned)
				return new Int64Constant((long)(left.ToUInt64() >> (right.ToInt32() & 63)));
			return new Int64Constant(left.ToInt64() >> (right.ToInt32() & 63));
		}
		throw new InvalidOperationException();
	}

	/// <summary>
	/// Uses the same count masking as FoldShiftRight and discards bits shifted past the top, so 1
	/// &lt;&lt; 31 on Int32 gives int.MinValue.
	/// </summary>
	public BoxedValue FoldShiftLeft(BoxedValue left, BoxedValue right) {
		TypeCode typeCode = left.GetTypeCode();
		if (typeCode == TypeCode.Int32)
			return new Int32Value(left.ToInt32() << (right.ToInt32() & 31));
		if (typeCode == TypeCode.Int64)
			return new Int64Constant(left.ToInt64() << (right.ToInt32() & 63));
		throw new InvalidOperationException();
	}
}
