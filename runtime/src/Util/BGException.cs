using System;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Database exception. The message may hold $ placeholders, each replaced by the next argument.
    /// </summary>
    public class BGException : Exception
    {
        public BGException(string message) : base(message)
        {
        }

        public BGException(string message, params object[] parameters) : base(BGUtil.Format(message, parameters))
        {
        }

        public BGException(Exception inner, string message, params object[] parameters) : base(BGUtil.Format(message, parameters), inner)
        {
        }

        /// <summary>
        /// Throws a BGException with the formatted message if the condition is true.
        /// </summary>
        public static void ThrowIf(bool condition, string message, params object[] parameters)
        {
            if (condition) throw new BGException(message, parameters);
        }
    }
}
