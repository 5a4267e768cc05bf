/*
 * Bit-flag tests and edits for enums, done by unboxing both operands to int. Both must be
 * int-backed enums or ints, or the cast throws.
 */
using System;

namespace EnumExtensions
{
    public static class EnumerationExtensions
    {
        /// <summary>
        /// True when every bit of value is also set in type, so 5 Has 4 is true; a zero value
        /// always counts as contained.
        /// </summary>
        public static bool Has<T>(this System.Enum type, T value)
        {
            return (((int)(object)type & (int)(object)value) == (int)(object)value);
        }


        public static bool Is<T>(this System.Enum type, T value)
        {
            return (int)(object)type == (int)(object)value;
        }

		public static T Add<T>(this System.Enum type, T value)
        {
            return (T)(object)(((int)(object)type | (int)(object)value));
        }

		public static T Remove<T>(this System.Enum type, T value)
        {
            return (T)(object)(((int)(object)type & ~(int)(object)value));
        }
    }
}
