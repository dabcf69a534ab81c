using System;

namespace ZENSAVIK.Common
{
    /// <summary>
    /// Argument checks shared by the suite.
    /// </summary>
    public static class Validator
    {
        /// <summary>
        /// Throws ArgumentNullException when <paramref name="value"/> is null.
        /// </summary>
        public static void NotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}
