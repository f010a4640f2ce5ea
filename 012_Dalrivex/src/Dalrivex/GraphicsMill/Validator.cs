namespace Dalrivex.GraphicsMill
{
    internal class Validator
    {
        /// <summary>
        /// The private constructor keeps this class from being instantiated.
        /// </summary>
        private Validator()
        {
        }

        /// <summary>
        /// Throws ArgumentException when the value is not a member of the enumeration.
        /// </summary>
        public static void ValidateEnum(string name, System.Type enumType, object value)
        {
            if (!System.Enum.IsDefined(enumType, value))
            {
                throw new System.ArgumentException(ExceptionMessages.ENUM_WRONG_VALUE, name);
            }
        }
    }
}
