/*
 * Numbers, from 1 to 7, the kinds of JSON node: array, class, plain value and typed values.
 */
namespace SimpleJSON

{
	public enum JSONBinaryTag
	{
		Array = 1,
		Class = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7,
	}
}
